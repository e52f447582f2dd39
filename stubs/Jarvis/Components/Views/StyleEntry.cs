// Stands in for Jarvis.Components.Xamarin.Forms: StyleEntry, an entry named by its placeholder, with an optional link
// beside it (tapping the entry taps the link); always wants a value.
using System;

namespace Jarvis.Components.Xamarin.Forms.Views
{
    public class StyleEntry : EntryBase
    {
        public StyleEntry()
        {
            IsRequired = true;
        }

        public event EventHandler LinkClicked;

        public bool LinkIsVisible { get; set; }
        public string LinkText { get; set; }

        protected override string Show()
        {
            var linha = base.Show();
            return LinkIsVisible ? linha + "  [" + LinkText + "]" : linha;
        }

        protected override void Tap()
        {
            if (!LinkIsVisible)
            {
                base.Tap();
                return;
            }
            Ativo();
            LinkClicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
