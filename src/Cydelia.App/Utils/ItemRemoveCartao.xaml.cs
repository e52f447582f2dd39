/*
 * A card entry view. The button's label follows IsRemove, and a tap on it is passed on as Clicked.
 * The photo link runs the camera, then the cropper, and stores the cropped image as text in Foto.
 * IsValid then needs both that Foto and a valid last-digits field.
 */
using System;
using System.IO;
using Jarvis.Utils;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Stormlion.ImageCropper;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cydelia.App.Utils
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemRemoveCartao : ContentView
    {
        private bool isRemove;

        public event EventHandler Clicked;

        public ItemRemoveCartao()
        {
            InitializeComponent();
        }

        // Item que remove a si mesmo, ou item que adiciona outro cartão.
        public bool IsRemove
        {
            get => isRemove;
            // This setter also relabels the button, so set it only after InitializeComponent has
            // created buttonCartao.
            set
            {
                isRemove = value;
                buttonCartao.Text = value ? "REMOVER CARTÃO" : "ADICIONAR CARTÃO";
            }
        }

        public string Foto { get; private set; }

        public string UltimosDigitosCartao => textUltimosDigitos.Text;

        /// <summary>
        /// Reading this has a side effect: with no photo it turns the photo label red before
        /// returning false.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (Foto.IsNullOrEmptyOrWhiteSpace())
                {
                    labelFotoCartao.TextColor = Color.Red;
                    labelFotoCartao.Text = "FOTO NÃO ANEXADA";
                    return false;
                }

                return textUltimosDigitos.IsValid;
            }
        }

        private void ButtonCartao_Clicked(object sender, EventArgs e)
        {
            // This only passes the tap on, with this item as the sender; adding or removing is
            // left to whoever handles Clicked.
            Clicked?.Invoke(this, e);
        }

        // Capturando click do componente Foto Cartão.
        private async void LinkCartao_Clicked(object sender, EventArgs e)
        {
            try
            {
                await CrossMedia.Current.Initialize();

                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await Application.Current.MainPage.DisplayAlert(null, "Câmera não disponível.", "OK");
                    return;
                }

                var photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions()
                {
                    PhotoSize = PhotoSize.Medium,
                    CompressionQuality = 80
                });

                // This is null when the user cancels the camera; the label and Foto stay as they
                // were.
                if (photo == null)
                {
                    return;
                }

                // Show returns at once. Foto is set only later, in Success, on the main thread
                // because it touches labels, and errors there are not caught below.
                new ImageCropper
                {
                    PageTitle = "Cortar imagem",
                    CropShape = ImageCropper.CropShapeType.Rectangle,
                    Success = (image) => Device.BeginInvokeOnMainThread(() =>
                    {
                        Foto = File.ReadAllBytes(image).Serialize();
                        labelFotoCartao.TextColor = Color.LimeGreen;
                        labelFotoCartao.Text = "FOTO ANEXADA";
                    })
                }.Show(photo.Path);
            }
            catch (Exception)
            {
                labelFotoCartao.TextColor = Color.Red;
                labelFotoCartao.Text = "FOTO NÃO ANEXADA";
            }
        }
    }
}
