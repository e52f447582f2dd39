// Stand-in for Stormlion.ImageCropper: the phone has no cropping screen, so Show hands the picture to Success unchanged.
using System;

namespace Stormlion.ImageCropper
{
    public class ImageCropper
    {
        public enum CropShapeType
        {
            Rectangle,
            Oval
        }

        public string PageTitle { get; set; }
        public CropShapeType CropShape { get; set; }
        public Action<string> Success { get; set; }

        public void Show(string imageFile) => Success?.Invoke(imageFile);
    }
}
