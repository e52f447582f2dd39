// Stand-in for FFImageLoading.Forms: an image view; the phone shows it by its source's name.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : View
    {
        public ImageSource Source { get; set; }
        public Aspect Aspect { get; set; }

        protected override string Show() => Source == null ? null : "[imagem " + Source + "]";
    }
}
