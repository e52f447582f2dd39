// Stands in for Jarvis.Components.Xamarin.Forms: MaterialButton, a button that raises Clicked when tapped and enabled.
using System;
using Xamarin.Forms;

namespace Jarvis.Components.Xamarin.Forms.Views
{
    public class MaterialButton : View
    {
        string text;

        public event EventHandler Clicked;

        public string Text { get => text; set => SetProperty(ref text, value); }
        public Color TextColor { get; set; }
        public int CornerRadius { get; set; }
        public object CommandParameter { get; set; }

        // The phone marks a disabled button itself ("(desativado)").
        protected override string Show() => "( " + Text + " )";

        protected override bool Acts => true;

        protected override void Tap()
        {
            if (!IsEnabled)
                throw new InvalidOperationException("Este botão está desativado.");
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
