// Stands in for Jarvis.Components.Xamarin.Forms: CheckBox, a text with a box that a tap checks or unchecks.
using System;
using Xamarin.Forms;

namespace Jarvis.Components.Xamarin.Forms.Views
{
    public class CheckBox : View
    {
        string text;
        bool isChecked;

        public string Text { get => text; set => SetProperty(ref text, value); }
        public bool Checked { get => isChecked; set => SetProperty(ref isChecked, value); }

        protected override string Show() => (Checked ? "[x] " : "[ ] ") + Text;

        protected override bool Acts => true;

        protected override void Tap()
        {
            if (!IsEnabled)
                throw new InvalidOperationException("Esta opção está desativada.");
            Checked = !Checked;
        }
    }
}
