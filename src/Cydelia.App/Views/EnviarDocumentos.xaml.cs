/*
 * A Xamarin.Forms page that gathers document, selfie and address photos plus a list of cards for
 * one account and posts them to the server. On load it asks the server how many cards the account
 * may add and stores that limit in the shared view model, which the card-row handler then uses as
 * a cap. Each capture handler takes a camera photo, opens a cropper, and stores the serialized
 * cropped bytes in the view model while turning a status label green or red. The send handler
 * checks the required photos, rebuilds the card list from the layout rows, posts the whole view
 * model, and pops the page on success.
 */
using System;

using Cydelia.Utils.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.IO;
using Jarvis.Utils;

namespace Cydelia.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnviarDocumentos : Jarvis.Components.Xamarin.Forms.Pages.LoadingPage
    {
        /// <summary>
        /// Single payload shared by every handler: the constructor sets the ids, OnLoad sets
        /// MaxCartoes, the capture handlers fill the photo fields, and the send handler fills
        /// Cartoes before posting it.
        /// </summary>
        private EnviarDocumentosViewModel viewModel;

        /// <summary>
        /// Kept only for its Id, which OnLoad sends as the conta_id query parameter.
        /// </summary>
        private readonly ListarContaViewModel conta;

        public EnviarDocumentos(ListarContaViewModel conta)
        {
            InitializeComponent();

            this.conta = conta;

            // ClienteId is read from the global settings once, at construction, not at send time.
            viewModel = new EnviarDocumentosViewModel
            {
                ContaId = conta.Id,
                ClienteId = Utils.Settings.Cliente.Id
            };
        }

        /// <summary>
        /// Runs as async void, so exceptions from the request are not observed by the caller. Every
        /// branch falls through to HideLoading, so the overlay is always removed before base.OnLoad
        /// runs.
        /// </summary>
        protected async override void OnLoad()
        {
            await this.ShowLoading();

            var jsonResponse = await Jarvis.Connections.Http.HttpAdapter.GetAsync<JsonResponse>("https://api.servidor.example/", "conta/buscar_qnt_cartoes/" +
                $"?conta_id={conta.Id}");

            // A null response is treated as a connection failure, separate from a server reply
            // that reports an error.
            if (jsonResponse == null)
                await DisplayAlert(null, "Não foi possível se conectar ao servidor. Por favor, tente novamente.", "OK");
            else
            {
                if (!jsonResponse.IsSuccess)
                    await this.DisplayAlert(null, jsonResponse.Message, "OK");
                else
                {
                    // If the request fails, MaxCartoes keeps its prior value.
                    // ItemRemoveCartao_Clicked compares against that value, so a failed load can
                    // block adding any card.
                    viewModel.MaxCartoes = jsonResponse.Deserialize<int>();

                    labelQntCartoes.Text = $"Você pode adicionar até {viewModel.MaxCartoes} cartões para pagamento.";
                }
            }

            await this.HideLoading();

            base.OnLoad();
        }

        private async void LinkDocumento_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Initialize must complete before the availability flags below are read.
                await Plugin.Media.CrossMedia.Current.Initialize();

                // Both the camera and photo capture must be supported. If either is missing, the
                // user is told and nothing changes.
                if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
                {
                    await this.DisplayAlert(null, "Câmera não disponível.", "OK");
                    return;
                }

                var arquivo = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium,
                    CompressionQuality = 80
                });

                // A null result from TakePhotoAsync means no photo was taken, so the label is left
                // as it was.
                if (arquivo == null) return;

                // Show returns right away and Success fires later. The surrounding catch therefore
                // covers setup and capture only, not reading the cropped file.
                new Stormlion.ImageCropper.ImageCropper
                {
                    PageTitle = "Cortar imagem",
                    CropShape = Stormlion.ImageCropper.ImageCropper.CropShapeType.Rectangle,
                    Success = image =>
                    {
                        // The cropper callback may run off the UI thread, and the label updates
                        // must happen on the main thread.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // image is the path of the cropped file. Its bytes are serialized, and
                            // ButtonEnviar_Clicked checks that value for null or empty.
                            this.viewModel.FotoDocumento = File.ReadAllBytes(image).Serialize();

                            labelFotoDocumento.TextColor = Color.LimeGreen;
                            labelFotoDocumento.Text = "FOTO ANEXADA";
                        });
                    }
                }.Show(arquivo.Path);
            }
            catch (Exception)
            {
                // Any failure during initialization, the availability check or capture marks the
                // photo as not attached.
                labelFotoDocumento.TextColor = Color.Red;
                labelFotoDocumento.Text = "FOTO NÃO ANEXADA";
            }
        }

        /// <summary>
        /// Same flow as LinkDocumento_Clicked, except the front camera is requested by default and
        /// the result goes to FotoSelfie.
        /// </summary>
        private async void LinkSelfie_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Plugin.Media.CrossMedia.Current.Initialize();

                if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
                {
                    await this.DisplayAlert(null, "Câmera não disponível.", "OK");
                    return;
                }

                var arquivo = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium,
                    CompressionQuality = 80,
                    DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Front
                });

                if (arquivo == null) return;

                new Stormlion.ImageCropper.ImageCropper
                {
                    PageTitle = "Cortar imagem",
                    CropShape = Stormlion.ImageCropper.ImageCropper.CropShapeType.Rectangle,
                    Success = image =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            this.viewModel.FotoSelfie = File.ReadAllBytes(image).Serialize();

                            labelFotoSelfie.TextColor = Color.LimeGreen;
                            labelFotoSelfie.Text = "FOTO ANEXADA";
                        });
                    }
                }.Show(arquivo.Path);
            }
            catch (Exception)
            {
                labelFotoSelfie.TextColor = Color.Red;
                labelFotoSelfie.Text = "FOTO NÃO ANEXADA";
            }
        }

        /// <summary>
        /// Same flow as the selfie handler, including the front-camera default, but stores
        /// FotoEndereco. The send handler does not require this photo.
        /// </summary>
        private async void LinkEndereco_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Plugin.Media.CrossMedia.Current.Initialize();

                if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
                {
                    await this.DisplayAlert(null, "Câmera não disponível.", "OK");
                    return;
                }

                var arquivo = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium,
                    CompressionQuality = 80,
                    DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Front
                });

                if (arquivo == null) return;

                new Stormlion.ImageCropper.ImageCropper
                {
                    PageTitle = "Cortar imagem",
                    CropShape = Stormlion.ImageCropper.ImageCropper.CropShapeType.Rectangle,
                    Success = image =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            this.viewModel.FotoEndereco = File.ReadAllBytes(image).Serialize();

                            labelFotoEndereco.TextColor = Color.LimeGreen;
                            labelFotoEndereco.Text = "FOTO ANEXADA";
                        });
                    }
                }.Show(arquivo.Path);
            }
            catch (Exception)
            {
                labelFotoEndereco.TextColor = Color.Red;
                labelFotoEndereco.Text = "FOTO NÃO ANEXADA";
            }
        }

        /// <summary>
        /// These three handlers open a preview page that shows the sample image with the given
        /// resource name.
        /// </summary>
        private async void TapDocumento_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ImgExemplo("img_exemplo_documento"));
        }

        private async void TapSelfie_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ImgExemplo("img_exemplo_selfie"));
        }

        private async void TapCartao_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ImgExemplo("img_exemplo_cartao"));
        }

        /// <summary>
        /// A single handler serves both kinds of row. A row with IsRemove set removes itself, and
        /// any other row appends a new removable row.
        /// </summary>
        private void ItemRemoveCartao_Clicked(object sender, EventArgs e)
        {
            if (sender is Utils.ItemRemoveCartao itemRemoveCartao)
            {
                if (itemRemoveCartao.IsRemove)
                    this.layoutCartoes.Children.Remove(itemRemoveCartao);
                else
                {
                    // The count includes every child of layoutCartoes. With MaxCartoes 3 and two
                    // children, one row is added to make 3, and further clicks do nothing. With
                    // MaxCartoes 0, no row is ever added.
                    if (viewModel.MaxCartoes > this.layoutCartoes.Children.Count)
                    {
                        var itemFoto = new Utils.ItemRemoveCartao
                        {
                            IsRemove = true
                        };

                        // New rows subscribe to this same handler, so a later click on them takes
                        // the removal branch.
                        itemFoto.Clicked += ItemRemoveCartao_Clicked;

                        this.layoutCartoes.Children.Add(itemFoto);
                    }
                }
            }
        }

        private async void ButtonEnviar_Clicked(object sender, EventArgs e)
        {
            // Only the document and selfie photos are required here. The address photo may be
            // empty.
            if (viewModel.FotoDocumento.IsNullOrEmptyOrWhiteSpace())
            {
                await DisplayAlert(null, "É necessário anexar uma foto do documento.", "OK");
                return;
            }

            if (viewModel.FotoSelfie.IsNullOrEmptyOrWhiteSpace())
            {
                await DisplayAlert(null, "É necessário anexar uma selfie com o documento.", "OK");
                return;
            }

            await this.ShowLoading();

            // Clearing first keeps repeated sends from duplicating cards collected on an earlier
            // attempt.
            viewModel.Cartoes.Clear();

            // Cards are taken in layout order, and only children of type ItemRemoveCartao are
            // considered.
            foreach (var item in this.layoutCartoes.Children)
            {
                if (item is Utils.ItemRemoveCartao itemCartao)
                {
                    if (!itemCartao.IsValid)
                    {
                        // The early return skips the HideLoading at the end, so the overlay is
                        // removed here before the alert.
                        await this.HideLoading();

                        await DisplayAlert(null, "É necessário preencher as informações do cartão. Remova os cartões que não for utilizar.", "OK");
                        return;
                    }
                    viewModel.Cartoes.Add(new ItemCartaoViewModel
                    {
                        FotoCartao = itemCartao.Foto,
                        UltimosDigitosCartao = itemCartao.UltimosDigitosCartao
                    });
                }
            }

            // Posts the whole view model, including ids, photos and cards, as the request body.
            var jsonResponse = await Jarvis.Connections.Http.HttpAdapter.PostAsync<JsonResponse>("https://api.servidor.example/", "conta/enviar_documentos/", viewModel);

            if (jsonResponse == null)
                await DisplayAlert(null, "Não foi possível se conectar ao servidor. Por favor, tente novamente.", "OK");
            else
            {
                if (!jsonResponse.IsSuccess)
                    await this.DisplayAlert(null, jsonResponse.Message, "OK");
                else
                {
                    // The server message is shown on success as well, and the page is popped only
                    // after the user dismisses it.
                    await this.DisplayAlert(null, jsonResponse.Message, "OK");

                    await Navigation.PopAsync();
                }
            }

            // Reached on every path after the post, including after PopAsync on success.
            await this.HideLoading();
        }
    }
}
