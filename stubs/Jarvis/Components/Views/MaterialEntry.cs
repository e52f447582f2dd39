// Stands in for Jarvis.Components.Xamarin.Forms: MaterialEntry, an entry named by its placeholder; always wants a value.
namespace Jarvis.Components.Xamarin.Forms.Views
{
    public class MaterialEntry : EntryBase
    {
        public MaterialEntry()
        {
            IsRequired = true;
        }
    }
}
