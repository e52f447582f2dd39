/*
 * Lets a client request payment of a bill in installments. The page checks an amount and an
 * installment count and asks the server for a simulation. It shows the returned offer and then
 * sends the request with a cropped camera photo of the bill. The photo handler and the simulate
 * handler store state in fields that the send handler reads later, so the expected order is photo
 * and simulation before sending. Focusing the amount field hides the offer panels and clears its
 * text, but it keeps the stored simulation values.
 */
using System;
using System.IO;
using Jarvis.Utils;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Jarvis.Connections.Http;
using Stormlion.ImageCropper;
using Cydelia.App.Utils;
using Cydelia.Utils.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cydelia.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagarOutraConta : Jarvis.Components.Xamarin.Forms.Pages.LoadingPage
    {
        /// <summary>
        /// Bytes of the cropped bill photo. This is null until a crop succeeds, and sending is
        /// refused while it is null.
        /// </summary>
        byte[] foto_boleto;

        /// <summary>
        /// Installment count, per-installment value and rate, copied from the last successful
        /// simulation response and sent unchanged with the payment request. Before any simulation
        /// they hold 0, null and 0.
        /// </summary>
        public int qnt_parcelas;
        public string valor_parcela;
        public double taxa;

        public PagarOutraConta()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Takes a photo and opens a rectangular cropper on it. On success it stores the cropped
        /// file's bytes and turns the label green.
        /// </summary>
        async void LinkLabel_ContentClicked(object sender, EventArgs e)
        {
            try
            {
                await CrossMedia.Current.Initialize();

                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await DisplayAlert(null, "Câmera não disponível.", "OK");
                    return;
                }

                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    PhotoSize = PhotoSize.Medium,
                    CompressionQuality = 80
                });

                // A null file means the camera was closed without a photo, so the current
                // attachment state is left as it was.
                if (file == null)
                {
                    return;
                }

                new ImageCropper
                {
                    PageTitle = "Cortar imagem",
                    CropShape = ImageCropper.CropShapeType.Rectangle,
                    Success = (image) =>
                    {
                        // The crop callback updates labels, so its work is moved onto the main
                        // thread.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            foto_boleto = File.ReadAllBytes(image);
                            labelFotoBoleto.TextColor = Color.LimeGreen;
                            labelFotoBoleto.Text = "FOTO ANEXADA";
                        });
                    }
                }.Show(file.Path);
            }
            catch (Exception)
            {
                // Any exception from the camera or cropper setup lands here and marks the photo as
                // not attached.
                labelFotoBoleto.TextColor = Color.Red;
                labelFotoBoleto.Text = "FOTO NÃO ANEXADA";
            }
        }

        /// <summary>
        /// Editing the amount makes the displayed offer stale, so the offer grid and layout stay
        /// hidden until the next simulation shows them again.
        /// </summary>
        void TextValor_Focused(object sender, FocusEventArgs e)
        {
            grid.IsVisible = false;
            layout.IsVisible = false;
            labelOferta.Text = null;
        }

        async void ButtonEnviar_Clicked(object sender, EventArgs e)
        {
            // Checks run in order and stop at the first failure. The amount must be above 0, then
            // at least 60 (a parsed 59.99 is rejected), then pass the field's own validity. The
            // installment count must parse and fall from 2 to 12 (13 or "abc" is rejected). The
            // description must be valid and a photo must be attached.
            if (textValor.Text.CashToNumber() <= 0)
            {
                textValor.AlertText = "Informe uma valor maior que 0";
                textValor.AlertIsVisible = true;
                return;
            }

            if (textValor.Text.CashToNumber() < 60)
            {
                textValor.AlertText = "Nós só realizamos pagamentos de contas a partir de R$ 60,00";
                textValor.AlertIsVisible = true;
                return;
            }

            if (!textValor.IsValid)
            {
                return;
            }

            // The parsed count is only range-checked here. The request carries qnt_parcelas from
            // the simulation, not this value.
            if (!int.TryParse(textParcelas.Text, out var parcelas))
            {
                textParcelas.AlertText = "Informe uma parcela válida";
                textParcelas.AlertIsVisible = true;
                return;
            }

            if (parcelas < 2 || parcelas > 12)
            {
                textParcelas.AlertText = "Informe uma parcela de 2 até 12";
                textParcelas.AlertIsVisible = true;
                return;
            }

            if (!textParcelas.IsValid)
            {
                return;
            }

            if (!textDescricao.IsValid)
            {
                return;
            }

            if(foto_boleto == null)
            {
                await DisplayAlert(null, "É necessário anexar uma foto do boleto", "OK");
                return;
            }

            // The loading overlay is hidden before the response is handled, so every alert appears
            // without it.
            await ShowLoading();

            // Valor is sent as the raw field text, while the photo bytes go through Serialize.
            var model = new PagarOutraContaViewModel
            {
                ClienteId = Settings.Cliente.Id,
                Valor = textValor.Text,
                QntParcelas = this.qnt_parcelas,
                ValorParcela = this.valor_parcela,
                Taxa = this.taxa,
                ContaPagamento = foto_boleto.Serialize(),
                Descricao = textDescricao.Text
            };

            var response = await HttpAdapter.PostAsync<JsonResponse>("https://api.pagamentos.example/", "conta/pagar_outra_conta/", model);

            await HideLoading();

            // A null response is treated as a connection failure. Otherwise the server message is
            // shown whether or not the request succeeded, and only success closes the page.
            if (response == null)
            {
                await DisplayAlert(null, "Não foi possível se conectar ao servidor. Por favor, tente novamente.", "OK");
                return;
            }

            if (!response.IsSuccess)
            {
                await DisplayAlert(null, response.Message, "OK");
                return;
            }

            await DisplayAlert(null, response.Message, "OK");
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Runs the same amount and installment checks as sending, but without the description or
        /// photo checks, then asks the server for an installment offer.
        /// </summary>
        async void ButtonSimular_Clicked(object sender, EventArgs e)
        {
            if (textValor.Text.CashToNumber() <= 0)
            {
                textValor.AlertText = "Informe uma valor maior que 0";
                textValor.AlertIsVisible = true;
                return;
            }

            if (textValor.Text.CashToNumber() < 60)
            {
                textValor.AlertText = "Nós só realizamos pagamentos de contas a partir de R$ 60,00";
                textValor.AlertIsVisible = true;
                return;
            }

            if (!textValor.IsValid)
            {
                return;
            }

            if (!int.TryParse(textParcelas.Text, out var parcelas))
            {
                textParcelas.AlertText = "Informe uma parcela válida";
                textParcelas.AlertIsVisible = true;
                return;
            }

            if (parcelas < 2 || parcelas > 12)
            {
                textParcelas.AlertText = "Informe uma parcela de 2 até 12";
                textParcelas.AlertIsVisible = true;
                return;
            }

            if (!textParcelas.IsValid)
            {
                return;
            }

            await ShowLoading();

            // The simulation sends the parsed amount as a number together with the typed
            // installment count.
            var model = new SimulacaoViewModel
            {
                ValorTotal = textValor.Text.CashToNumber(),
                QntParcelas = parcelas
            };

            var response = await HttpAdapter.PostAsync<JsonResponse>("https://api.pagamentos.example/", "cliente/simulacao_pf/", model);

            await HideLoading();

            if (response == null)
            {
                await DisplayAlert(null, "Não foi possível se conectar ao servidor. Por favor, tente novamente.", "OK");
                return;
            }

            if (!response.IsSuccess)
            {
                await DisplayAlert(null, response.Message, "OK");
                return;
            }

            // The returned values, not the typed ones, are stored for the later send, so the
            // submitted values are the ones in the displayed offer.
            var info = response.Deserialize<SimulacaoViewModel>();

            qnt_parcelas = info.QntParcelas;
            valor_parcela = info.ValorParcela;
            taxa = info.Taxa;

            // For example, 3 installments of "R$ 40,00" read "Sua conta pode ser parcelada em 3x
            // de R$ 40,00 no cartão."
            labelOferta.Text = $"Sua conta pode ser parcelada em {info.QntParcelas}x de {info.ValorParcela} no cartão.";
            grid.IsVisible = true;
            layout.IsVisible = true;
        }
    }
}
