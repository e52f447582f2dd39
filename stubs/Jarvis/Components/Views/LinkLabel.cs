// Stands in for Jarvis.Components.Xamarin.Forms: LinkLabel, a text to tap that carries an object (e.g. the item of its row).
using System;
using Xamarin.Forms;

namespace Jarvis.Components.Xamarin.Forms.Views
{
    public class LinkLabel : View
    {
        string text;

        public event EventHandler ContentClicked;

        public string Text { get => text; set => SetProperty(ref text, value); }
        public Color DefaultColor { get; set; }
        public Color ClickedColor { get; set; }
        public bool LineIsVisible { get; set; } = true;
        public object Object { get; set; }

        protected override string Show() => string.IsNullOrEmpty(Text) ? null : "_" + Text.Trim() + "_";

        protected override bool Acts => true;

        protected override void Tap()
        {
            if (!IsEnabled)
                throw new InvalidOperationException("Este link está desativado.");
            ContentClicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
