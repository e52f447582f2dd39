/*
 * Runs an individual customer's sign-up together with a simulation of paying a bill in card
 * instalments. Simular validates the amount and instalment count, posts them to the server, and
 * keeps the returned count, instalment value and rate in fields. Menu buttons then move through
 * three stacked layouts by CommandParameter: personal data with a CPF check, a request for a
 * confirmation code, and the final registration with the bill photo. The final step reads the
 * simulation fields and the cropped photo bytes as shared state, so a successful simulation and
 * photo capture must come before it submits. The loading overlay is shown around each server call
 * and hidden before each alert or early return.
 */
using Jarvis.Components.Xamarin.Forms.Pages;
using Jarvis.Components.Xamarin.Forms.Utils;
using Jarvis.Components.Xamarin.Forms.Views;
using Jarvis.Connections.Http;
using Jarvis.Utils;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Stormlion.ImageCropper;
using System;
using System.Threading.Tasks;
using Cydelia.Utils;
using Cydelia.Utils.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cydelia.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CriarContaPF : LoadingPage
    {
        /// <summary>
        /// Cropped bill image bytes, null until the cropper's Success callback runs; step 2 of
        /// ButtonMenu_Clicked refuses to submit while it is null.
        /// </summary>
        private byte[] foto_boleto;
        /// <summary>
        /// These three fields hold what the last successful simulation returned and are copied into
        /// the registration payload in step 2, so they follow the server's answer rather than the
        /// text typed in textParcelas.
        /// </summary>
        public int qnt_parcelas;
        public string valor_parcela;
        public double taxa;

        // Inicializando página.
        public CriarContaPF()
        {
            InitializeComponent();
        }

        // Capturando clique do botão Voltar.
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the hardware back button does not
            // pop the page; leaving goes through ButtonCancelar_Clicked or Button_Ok.
            return true;
        }

        // Quando valor for editado, ocultar oferta.
        private void TextValor_Focused(object sender, FocusEventArgs e)
        {
            // Hiding the offer whenever the amount gains focus means the user must press Simular
            // again to get layoutAvancar back after changing the value.
            layoutAvancar.IsVisible = false;
            labelOferta.Text = null;
        }



        //--------------------------------------------------------------------------------
        // WIDGETS
        //--------------------------------------------------------------------------------

        // Capturando click do componente Foto Boleto.
        private async void LinkLabel_ContentClicked(object sender, EventArgs e)
        {
            try
            {
                // Initialize is awaited before IsCameraAvailable and IsTakePhotoSupported are
                // read, since the plugin reports availability only after it.
                await CrossMedia.Current.Initialize();

                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await DisplayAlert(null, "Câmera não disponível.", "OK");
                    return;
                }

                // Medium size at quality 80 keeps the image smaller before it is cropped and
                // serialized into the registration payload.
                var photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions()
                {
                    PhotoSize = PhotoSize.Medium,
                    CompressionQuality = 80
                });

                // A null photo means the camera was closed without a picture; the label and any
                // bytes stored earlier stay as they were.
                if (photo == null)
                {
                    return;
                }

                // Show returns before the user finishes cropping, so foto_boleto is set only later
                // inside Success, which is marshalled to the main thread because it updates
                // labelFotoBoleto.
                new ImageCropper
                {
                    PageTitle = "Cortar imagem",
                    CropShape = ImageCropper.CropShapeType.Rectangle,
                    Success = (image) => Device.BeginInvokeOnMainThread(() =>
                    {
                        foto_boleto = System.IO.File.ReadAllBytes(image);
                        labelFotoBoleto.TextColor = Color.LimeGreen;
                        labelFotoBoleto.Text = "FOTO ANEXADA";
                    })
                }.Show(photo.Path);
            }
            catch (Exception)
            {
                // An exception while initializing, capturing or opening the cropper marks the
                // photo as not attached in red; foto_boleto keeps any earlier value.
                labelFotoBoleto.TextColor = Color.Red;
                labelFotoBoleto.Text = "FOTO NÃO ANEXADA";
            }
        }

        // Capturando click do componente Termos de uso.
        private async void LinkTermos_ContentClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new TermoUso());
        }

        // Capturando click no botão Simular.
        private async void ButtonSimular_Clicked(object sender, EventArgs e)
        {
            // Verificando se o valor é negativo.
            if (textValor.Text.CashToNumber() <= 0)
            {
                // An amount of 0 stops here, while 45 passes this check and is caught by the 60
                // minimum below.
                textValor.AlertText = "Informe uma valor maior que 0";
                textValor.AlertIsVisible = true;
                return;
            }

            // Verificando se o valor é válido.
            if (textValor.Text.CashToNumber() < 60)
            {
                textValor.AlertText = "Nós só realizamos pagamentos de contas a partir de R$ 60,00";
                textValor.AlertIsVisible = true;
                return;
            }

            // Valor é válido.
            if (!textValor.IsValid)
            {
                // The custom range rules run first and set their own alert text; the control's own
                // IsValid then stops here without a new message.
                return;
            }

            // Verificando se o campo parcela é válido.
            if (!Int32.TryParse(textParcelas.Text, out int parcelas))
            {
                // TryParse rejects empty or non-numeric text, for example "3x".
                textParcelas.AlertText = "Informe uma parcela válida";
                textParcelas.AlertIsVisible = true;
                return;
            }

            // Verificando se parcelas está entre 2 e 12.
            if (parcelas < 2 || parcelas > 12)
            {
                // Accepts 2 to 12 inclusive; 1 or 13 land here.
                textParcelas.AlertText = "Informe uma parcela de 2 até 12";
                textParcelas.AlertIsVisible = true;
                return;
            }
            if (!textParcelas.IsValid)
            {
                return;
            }

            // The overlay appears only after all local checks pass and is hidden right after the
            // request, so the alerts below show without it.
            await ShowLoading();

            var simulacaoViewModel = new SimulacaoViewModel()
            {
                ValorTotal = textValor.Text.CashToNumber(),
                QntParcelas = parcelas
            };

            // The request carries only the total and the requested count; the instalment value and
            // rate come back from the server.
            var response = await HttpAdapter.PostAsync<JsonResponse>("https://api.parcelamento.example/", "cliente/simulacao_pf/", simulacaoViewModel);

            await HideLoading();

            // A null response is treated as a connection failure, while a non-success response has
            // its server message shown as is.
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

            // The count used later is the server's QntParcelas, not the locally parsed parcelas.
            var simulacao = response.Deserialize<SimulacaoViewModel>();
            qnt_parcelas = simulacao.QntParcelas;
            valor_parcela = simulacao.ValorParcela;
            taxa = simulacao.Taxa;
            labelOferta.Text = $"Sua conta pode ser parcelada em {simulacao.QntParcelas}x de {simulacao.ValorParcela} no cartão.";
            // Only this method shows layoutAvancar; TextValor_Focused hides it again.
            layoutAvancar.IsVisible = true;
        }

        // Capturando cliques dos botões.
        private async void ButtonMenu_Clicked(object sender, EventArgs e)
        {
            if (sender is MaterialButton button)
            {
                // CommandParameter holds the step number as text; int.Parse throws on non-numeric
                // text before the overlay is shown.
                int layout = int.Parse(button.CommandParameter.ToString());

                await ShowLoading();
                LoadingText = null;

                // Scrolls to the top without animation so the next layout is seen from its start.
                await scroll.ScrollToAsync(0, 0, false);

                // Step 0 leads to 1 and 1 to 2; each success hides the current layout and shows
                // the next, and any failure hides the overlay and returns, leaving the current
                // layout visible. Other numbers only show and hide the overlay.
                switch (layout)
                {
                    case 0:
                        // Invalid personal fields stop the step without an alert from this method.
                        if (!textNome.IsValid ||
                            !textCPF.IsValid ||
                            !textDataNascimento.IsValid ||
                            !textCelular.IsValid ||
                            !textEmail.IsValid ||
                            !textSenha.IsValid)
                        {
                            await HideLoading();
                            return;
                        }

                        // The CPF text goes unchanged into the query string; only a success
                        // response lets the flow advance to the bill layout.
                        var response_verificar_cpf = await HttpAdapter.GetAsync<JsonResponse>("https://api.parcelamento.example/", $"cliente/verificar_cpf/?cpf={textCPF.Text}");

                        if (response_verificar_cpf == null)
                        {
                            await HideLoading();
                            await DisplayAlert(null, "Não foi possível se conectar ao servidor. Por favor, tente novamente.", "OK");
                            return;
                        }

                        if (!response_verificar_cpf.IsSuccess)
                        {
                            await HideLoading();
                            await DisplayAlert(null, response_verificar_cpf.Message, "OK");
                            return;
                        }

                        layout_informacoes_pessoais.IsVisible = false;
                        layout_informacoes_boleto.IsVisible = true;
                        break;

                    case 1:

                        // Criando objeto para envio.
                        var codigoConfirmacaoViewModel = new CodigoConfirmacaoViewModel()
                        {
                            Nome = textNome.Text,
                            Celular = textCelular.Text,
                            Cpf = textCPF.Text,
                            Email = textEmail.Text
                        };

                        // Asks the server to generate a confirmation code from name, phone, CPF
                        // and email; step 2 sends textCodigo back as CodigoConfirmacao.
                        var response_codigo = await HttpAdapter.PostAsync<JsonResponse>("https://api.parcelamento.example/", "cliente/gerar_codigo_confirmacao_pf/", codigoConfirmacaoViewModel);

                        // Verificando se houve algum erro de comunicação.
                        if (response_codigo == null)
                        {
                            await HideLoading();
                            await DisplayAlert(null, "Não foi possível se conectar ao servidor. Por favor, tente novamente.", "OK");
                            return;
                        }

                        // Verificando se a resposta do servidor foi bem-sucedida.
                        if (!response_codigo.IsSuccess)
                        {
                            await HideLoading();
                            await DisplayAlert(null, response_codigo.Message, "OK");
                            return;
                        }

                        layout_informacoes_boleto.IsVisible = false;
                        layout_boleto.IsVisible = true;
                        break;

                    case 2:

                        // Verificando se o usuário anexou uma foto.
                        if (foto_boleto == null)
                        {
                            // The photo is checked before the description and code fields, so a
                            // missing photo is reported first.
                            await HideLoading();
                            await DisplayAlert(null, "É necessário anexar uma foto do boleto.", "OK");
                            return;
                        }

                        if (!textDescricao.IsValid ||
                            !textCodigo.IsValid)
                        {
                            await HideLoading();
                            return;
                        }

                        // Combines all three steps: the name is trimmed, uppercased and then given
                        // capitalized first letters; the password is trimmed, lowercased and
                        // passed to Encrypt.ToSHA1Encode; the amount goes as raw text, unlike the
                        // number used in the simulation. DataNascimento takes .Value, relying on
                        // the date field having passed validation in step 0.
                        var cadastrarClientePfViewModel = new CadastrarClientePfViewModel()
                        {
                            Nome = textNome.Text.TrimToUpper().AllFirstCharToUpper(),
                            Cpf = textCPF.Text,
                            DataNascimento = textDataNascimento.Text.ToDate().Value,
                            Celular = textCelular.Text,
                            Email = textEmail.Text,
                            Senha = Encrypt.ToSHA1Encode(textSenha.Text.TrimToLower()),
                            Valor = textValor.Text,
                            QntParcelas = qnt_parcelas,
                            ValorParcela = valor_parcela,
                            Taxa = taxa,
                            ContaPagamento = foto_boleto.Serialize(),
                            Descricao = textDescricao.Text,
                            CodigoConfirmacao = textCodigo.Text
                        };

                        var response_cadastro = await HttpAdapter.PostAsync<JsonResponse>("https://api.parcelamento.example/", "cliente/cadastrar_pf/", cadastrarClientePfViewModel);

                        // Se não houve status code.
                        if (response_cadastro == null)
                        {
                            await HideLoading();
                            await DisplayAlert(null, "Não foi possível se conectar ao servidor. Por favor, tente novamente.", "OK");
                            return;
                        }

                        // Se não houve sucesso nas informações.
                        if (!response_cadastro.IsSuccess)
                        {
                            await HideLoading();
                            await DisplayAlert(null, response_cadastro.Message, "OK");
                            return;
                        }

                        // The finished layout replaces the bill layout; Button_Ok leaves from
                        // there.
                        layout_boleto.IsVisible = false;
                        layout_finalizado.IsVisible = true;
                        break;
                }

                // Reached after any case breaks, including step numbers with no case.
                await HideLoading();
            }
        }

        // Pegando click do botão Contrato.
        private async void ButtonContrato_Clicked(object sender, EventArgs e)
        {
            // Opens the contract page for the PF customer type.
            await Navigation.PushAsync(new Contrato(TipoCliente.PF));
        }

        // Pegando click no botão para cancelar.
        private async void ButtonCancelar_Clicked(object sender, EventArgs e)
        {
            // The two-button DisplayAlert returns true only for "SIM", and only then is the page
            // popped.
            if (await DisplayAlert(null, "Deseja cancelar o cadastro? Todas as informações serão perdidas.", "SIM", "NÃO"))
            {
                await Navigation.PopAsync();
            }
        }

        // Pegando click no botão OK.
        private async void Button_Ok(object sender, EventArgs e)
        {
            // Leaves the finished flow for a new login page through PopAllTo.
            await Navigation.PopAllTo(new Login());
        }



        //--------------------------------------------------------------------------------
        // MÉTODOS
        //--------------------------------------------------------------------------------

        // Transforma uma Imagem em array de bytes.
        private async Task<byte[]> StreamToByteArray(System.IO.Stream stream)
        {
            // Copies the whole stream into a memory buffer and returns its bytes; the using block
            // disposes the buffer.
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                await stream.CopyToAsync(ms);
                return ms.ToArray();
            }
        }
    }
}
