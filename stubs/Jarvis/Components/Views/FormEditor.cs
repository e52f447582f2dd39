// Stands in for Jarvis.Components.Xamarin.Forms: FormEditor, a multi-line text with a title above it.
using System;
using Xamarin.Forms;

namespace Jarvis.Components.Xamarin.Forms.Views
{
    public class FormEditor : View
    {
        string text;

        public string Text { get => text; set => SetProperty(ref text, value); }
        public string TitleText { get; set; }
        public bool IsRequired { get; set; }
        public Color TextColor { get; set; }

        protected override string Show() => TitleText + ": " + (string.IsNullOrEmpty(Text) ? "___" : Text.Replace(Environment.NewLine, " / ").Replace("\n", " / "));

        protected override bool Acts => true;

        protected override void Type(string text)
        {
            if (!IsEnabled)
                throw new InvalidOperationException("Este campo está desativado.");
            Text = text;
        }
    }
}
