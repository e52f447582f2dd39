// Stands in for Jarvis.Components.Xamarin.Forms: FormEntry, an entry with a title above it; may stay empty unless IsRequired.
namespace Jarvis.Components.Xamarin.Forms.Views
{
    public class FormEntry : EntryBase
    {
        public string TitleText { get; set; }
        public string OptionalText { get; set; }

        protected override string Rotulo
        {
            get
            {
                var titulo = TitleText ?? Placeholder;
                return string.IsNullOrEmpty(OptionalText) ? titulo : titulo + " " + OptionalText;
            }
        }
    }
}
