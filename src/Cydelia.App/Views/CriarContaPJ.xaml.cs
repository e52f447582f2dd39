/*
 * Runs a five-step sign-up wizard for a business (PJ) customer, showing one layout per step. A
 * single menu button handler reads the step index from the button's CommandParameter, validates
 * that step's fields, posts a model to the registration API and, on success, hides the current
 * layout and shows the next one. The first step creates the client id and stores it in
 * Settings.ContaCliente. Every later step reads that id back, so the steps must run in order from
 * index 0. The loan amount is collected into the shared emprestimo instance by the stepper handler
 * before step 3 sends it. A 30-second countdown throttles requests for a new confirmation code.
 */
using FFImageLoading.Forms;
using Jarvis.Components.Xamarin.Forms.Events;
using Jarvis.Connections.Http;
using Jarvis.Utils;
using Jarvis.ViaCEP;
using Microsoft.AppCenter;
using System;
using Cydelia.App.Models;
using Cydelia.App.Utils;
using Cydelia.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cydelia.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CriarContaPJ : Jarvis.Components.Xamarin.Forms.Pages.LoadingPage
    {
        readonly Documentos documentos;
        /// <summary>
        /// Loan request built up across events: Stepper_ValueChanged writes ValorSemJuros, and step
        /// 3 sets ClienteId just before posting this same instance.
        /// </summary>
        readonly Emprestimo emprestimo;

        /// <summary>
        /// Seconds left before another confirmation code may be requested; DelayGerarCodigo resets
        /// it to 30 and its timer counts it down to 0.
        /// </summary>
        private int delay_gerar_codigo = 30;

        public CriarContaPJ()
        {
            InitializeComponent();

            // Each picker is filled from its enum, GetEnumValue maps the chosen item back, and
            // PickerTipoEmpresa_SelectedItemChanged selects porte items by their description text.
            this.pickerTipoEmpresa.EnumSource<TipoEmpresa>();
            this.pickerPorteEmpresa.EnumSource<PorteEmpresa>();
            this.pickerRamoAtividade.EnumSource<RamoAtividade>();

            documentos = new Documentos();
            emprestimo = new Emprestimo();
        }

        /// <summary>
        /// Returning true consumes the hardware back button, so the wizard can only be left through
        /// the confirmed cancel or by finishing step 4.
        /// </summary>
        protected override bool OnBackButtonPressed() => true;

        private async void TextCEP_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is Jarvis.Components.Xamarin.Forms.Views.MaterialEntry entry)
            {
                // The lookup fires only once the masked CEP reaches 9 characters, for example
                // "12345-678"; a null Text makes the comparison false, so no request is made.
                if (entry.Text?.Length >= 9)
                {
                    // The hyphen is stripped so the ViaCEP path gets digits only, e.g. "12345-678"
                    // becomes "12345678".
                    var cep = await HttpAdapter.GetAsync<Models.ViaCEP>("https://viacep.com.br/ws/" + entry.Text.Replace("-", string.Empty) + "/json/", string.Empty);

                    // On a null result the address fields keep whatever was typed; otherwise all
                    // four are overwritten, and step 2 validates them later.
                    if (cep != null)
                    {
                        this.textRua.Text = cep.Logradouro;
                        this.textBairro.Text = cep.Bairro;
                        this.textCidade.Text = cep.Localidade;
                        this.textUF.Text = cep.UF;
                    }
                }
            }
        }

        private async void ButtonCancelar_Clicked(object sender, EventArgs e)
        {
            // DisplayAlert returns true only for "SIM"; then the page is popped, and tapping "NÃO"
            // leaves everything as is.
            if (await DisplayAlert(null, "Deseja cancelar o cadastro? Todas as informações serão perdidas.", "SIM", "NÃO"))
                await Navigation.PopAsync();
        }

        private async void ButtonMenu_Clicked(object sender, EventArgs e)
        {
            if (sender is Jarvis.Components.Xamarin.Forms.Views.MaterialButton button)
            {
                // CommandParameter must hold an integer string, because int.Parse throws on
                // anything else; an index outside 0–4 matches no case and only toggles the loading
                // overlay.
                int menu_index = int.Parse(button.CommandParameter.ToString());

                // The overlay is shown before validation, which is why every early return below
                // calls HideLoading first.
                await ShowLoading();
                LoadingText = null;

                // Jumps to the top without animation so the layout shown next starts at its top.
                await this.scroll.ScrollToAsync(0, 0, false);

                switch (menu_index)
                {
                    case 0:

                        // Any invalid field ends the step here with no request sent.
                        if (!pickerTipoEmpresa.IsValid || !pickerPorteEmpresa.IsValid || !textCNPJ.IsValid || !textCEP.IsValid)
                        {
                            await HideLoading();
                            return;
                        }

                        LoadingText = "Anexando informações...";
                        // The App Center install id is sent as DispositivoId; if it is null, the
                        // null-conditional leaves DispositivoId null.
                        var installId = await AppCenter.GetInstallIdAsync();

                        var cliente = new Cliente()
                        {
                            TipoEmpresa = pickerTipoEmpresa.GetEnumValue<TipoEmpresa>(),
                            PorteEmpresa = pickerPorteEmpresa.GetEnumValue<PorteEmpresa>(),
                            Cnpj = textCNPJ.Text,
                            Cep = textCEP.Text,
                            DispositivoId = installId?.ToString()
                        };

                        LoadingText = "Enviando informações...";
                        var response_informacoes_iniciais = await HttpAdapter.PostAsync<Jarvis.Utils.JsonResponse>("https://api.cadastro.example/", "cliente/enviar_informacoes_iniciais_pj/", cliente);
                        // The same three-way check recurs in each step: null means no usable
                        // response and shows a generic connection message, a failed response shows
                        // the server's Message, and success advances the wizard.
                        if (response_informacoes_iniciais is null)
                        {
                            await HideLoading();
                            await DisplayAlert(null, "Não foi possível se conectar ao servidor. Por favor, tente novamente.", "OK");
                            return;
                        }
                        else if (!response_informacoes_iniciais.IsSuccess)
                        {
                            await HideLoading();
                            await DisplayAlert(null, response_informacoes_iniciais.Message, "OK");
                            return;
                        }
                        else
                        {
                            // The response payload is read as the integer client id. This is the
                            // only place the id is assigned, and every later step reuses it.
                            Settings.ContaCliente = new ContaCliente(response_informacoes_iniciais.Deserialize<int>(), StatusContaCliente.Aberta);

                            this.layout_informacoes_iniciais.IsVisible = false;

                            this.layout_informacoes_detalhadas.IsVisible = true;
                        }

                        break;

                    case 1:

                        // Telefone is sent in this step but not validated, so it may be empty.
                        if (!textRazaoSocial.IsValid || !textNomeFantasia.IsValid || !pickerRamoAtividade.IsValid || !textDescricaoAtividade.IsValid || !textNomeSocio.IsValid || !textCelular.IsValid || !textEmail.IsValid)
                        {
                            await HideLoading();
                            return;
                        }

                        LoadingText = "Anexando informações...";
                        // Id carries the client id from step 0, tying these details to the record
                        // created there.
                        var cliente_informacoes_detalhadas = new Cliente()
                        {
                            Id = Settings.ContaCliente.ClienteId,
                            RazaoSocial = textRazaoSocial.Text,
                            NomeFantasia = textNomeFantasia.Text,
                            RamoAtividade = pickerRamoAtividade.GetEnumValue<RamoAtividade>(),
                            DescricaoAtividade = textDescricaoAtividade.Text,
                            Telefone = textTelefone.Text,
                            NomeSocio = textNomeSocio.Text,
                            Celular = textCelular.Text,
                            Email = textEmail.Text
                        };

                        LoadingText = "Enviando informações...";
                        var response_informacoes_detalhadas = await HttpAdapter.PostAsync<Jarvis.Utils.JsonResponse>("https://api.cadastro.example/", "cliente/enviar_informacoes_detalhadas_pj/", cliente_informacoes_detalhadas);
                        if (response_informacoes_detalhadas is null)
                        {
                            await HideLoading();
                            await DisplayAlert(null, "Não foi possível se conectar ao servidor. Por favor, tente novamente.", "OK");
                            return;
                        }
                        else if (!response_informacoes_detalhadas.IsSuccess)
                        {
                            await HideLoading();
                            await DisplayAlert(null, response_informacoes_detalhadas.Message, "OK");
                            return;
                        }
                        else
                        {
                            // The account is rebuilt with the same id and the status stays Aberta.
                            Settings.ContaCliente = new ContaCliente(Settings.ContaCliente.ClienteId, StatusContaCliente.Aberta);

                            this.layout_informacoes_detalhadas.IsVisible = false;

                            this.layout_endereco.IsVisible = true;
                        }

                        break;

                    case 2:

                        // Complemento is sent without validation, and the CEP comes from the step
                        // 0 field rather than this layout.
                        if (!textRua.IsValid || !textBairro.IsValid || !textCidade.IsValid || !textUF.IsValid || !textNumero.IsValid)
                        {
                            await HideLoading();
                            return;
                        }

                        LoadingText = "Anexando endereço...";

                        var endereco = new Endereco()
                        {
                            ClienteId = Settings.ContaCliente.ClienteId,
                            Cep = textCEP.Text,
                            Rua = textRua.Text,
                            Bairro = textBairro.Text,
                            Cidade = textCidade.Text,
                            Uf = textUF.Text,
                            Numero = textNumero.Text,
                            Complemento = textComplemento.Text
                        };

                        LoadingText = "Enviando endereço...";
                        var response_endereco = await HttpAdapter.PostAsync<Jarvis.Utils.JsonResponse>("https://api.cadastro.example/", "cliente/enviar_endereco/", endereco);
                        if (response_endereco is null)
                        {
                            await HideLoading();
                            await DisplayAlert(null, "Não foi possível se conectar ao servidor. Por favor, tente novamente.", "OK");
                            return;
                        }
                        else if (!response_endereco.IsSuccess)
                        {
                            await HideLoading();
                            await DisplayAlert(null, response_endereco.Message, "OK");
                            return;
                        }
                        else
                        {
                            // Saving the address moves the account to the Fimalizada status.
                            Settings.ContaCliente = new ContaCliente(Settings.ContaCliente.ClienteId, StatusContaCliente.Fimalizada);

                            this.layout_endereco.IsVisible = false;

                            this.layout_emprestimo.IsVisible = true;
                        }

                        break;

                    case 3:

                        // The amount comes only from Stepper_ValueChanged, and a zero amount
                        // blocks the request with a prompt.
                        if (emprestimo.ValorSemJuros == 0)
                        {
                            await HideLoading();
                            await DisplayAlert(null, "Informe o valor que deseja pedir como empréstimo.", "OK");
                            return;
                        }

                        LoadingText = "Anexando pedido de empréstimo...";

                        emprestimo.ClienteId = Settings.ContaCliente.ClienteId;

                        LoadingText = "Enviando pedido de empréstimo...";
                        var response_emprestimo = await HttpAdapter.PostAsync<Jarvis.Utils.JsonResponse>("https://api.cadastro.example/", "cliente/enviar_pedido_emprestimo/", emprestimo);
                        if (response_emprestimo is null)
                        {
                            await HideLoading();
                            await DisplayAlert(null, "Não foi possível se conectar ao servidor. Por favor, tente novamente.", "OK");
                            return;
                        }
                        else if (!response_emprestimo.IsSuccess)
                        {
                            await HideLoading();
                            await DisplayAlert(null, response_emprestimo.Message, "OK");
                            return;
                        }
                        else
                        {
                            // The status is updated before the first confirmation code is
                            // requested.
                            Settings.ContaCliente = new ContaCliente(Settings.ContaCliente.ClienteId, StatusContaCliente.RequisitandoEmprestimoOuRefinanciamento);

                            this.layout_emprestimo.IsVisible = false;

                            this.layout_confirmar_cadastro.IsVisible = true;

                            LoadingText = "Gerarando código de confirmação...";
                            // The code request's result is discarded, and the resend countdown
                            // starts whatever it returned.
                            await HttpAdapter.GetAsync<Jarvis.Utils.JsonResponse>("https://api.cadastro.example/", "cliente/gerar_codigo_confirmacao_pf/" + $"?cliente_id={Settings.ContaCliente.ClienteId}");

                            this.DelayGerarCodigo();
                        }

                        break;

                    case 4:

                        if (!textCodigo.IsValid)
                        {
                            await HideLoading();
                            return;
                        }

                        LoadingText = "Enviando código de confirmação...";
                        // Client id and typed code go as query parameters, and only a successful
                        // response finishes the wizard.
                        var response_confirmacao = await HttpAdapter.GetAsync<Jarvis.Utils.JsonResponse>("https://api.cadastro.example/", "cliente/gerar_codigo_confirmacao_pf/" + $"?cliente_id={Settings.ContaCliente.ClienteId}&codigo={textCodigo.Text}");
                        if (response_confirmacao is null)
                        {
                            await HideLoading();
                            await DisplayAlert(null, "Não foi possível se conectar ao servidor. Por favor, tente novamente.", "OK");
                            return;
                        }
                        else if (!response_confirmacao.IsSuccess)
                        {
                            await HideLoading();
                            await DisplayAlert(null, response_confirmacao.Message, "OK");
                            return;
                        }
                        else
                        {
                            // The completion page is pushed first and this page removed
                            // afterwards, so going back from the completion page cannot return to
                            // the wizard.
                            await Navigation.PushAsync(new CadastroConcluido(TipoCliente.PessoaJuridica));

                            Navigation.RemovePage(this);
                        }

                        break;
                }

                // Reached after a successful step or an unmatched index; every failure path has
                // already hidden the overlay and returned.
                await HideLoading();
            }
        }

        private async void ButtonGerarCodigo_Clicked(object sender, EventArgs e)
        {
            await ShowLoading();
            LoadingText = "Gerarando código de confirmação...";

            // The previous code and its validation alert are cleared so the user types the new
            // code into an empty field.
            this.textCodigo.Text = null;
            this.textCodigo.AlertIsVisible = false;
            // As in step 3, the response is ignored and the countdown restarts right after.
            await HttpAdapter.GetAsync<Jarvis.Utils.JsonResponse>("https://api.cadastro.example/", "cliente/gerar_codigo_confirmacao_pf/" + $"?cliente_id={Settings.ContaCliente.ClienteId}");

            this.DelayGerarCodigo();

            await HideLoading();
        }

        private void Stepper_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // NewValue is stored as is, and the label shows it formatted by ToCash.
            emprestimo.ValorSemJuros = e.NewValue;

            this.labelValorEmprestimo.Text = emprestimo.ValorSemJuros.ToCash(0);
        }

        private void PickerTipoEmpresa_SelectedItemChanged(object sender, PickerEventArgs e)
        {
            // For ComercioVarejista and Profissional, porte is forced to MicroEmpresa and locked.
            // The item is chosen by its description string, which must match the text EnumSource
            // put in the picker. Other types re-enable the picker but keep its current selection.
            switch (this.pickerTipoEmpresa.GetEnumValue<TipoEmpresa>())
            {
                case TipoEmpresa.ComercioVarejista:
                    this.pickerPorteEmpresa.SelectedItem = PorteEmpresa.MicroEmpresa.ToDescription();
                    this.pickerPorteEmpresa.IsEnabled = false;
                    break;

                case TipoEmpresa.Profissional:
                    this.pickerPorteEmpresa.SelectedItem = PorteEmpresa.MicroEmpresa.ToDescription();
                    this.pickerPorteEmpresa.IsEnabled = false;
                    break;

                default:
                    this.pickerPorteEmpresa.IsEnabled = true;
                    break;
            }
        }

        private void DelayGerarCodigo()
        {
            this.buttonGerarCodigo.Text = "ENVIAR NOVAMENTE";
            // The button stays disabled until the timer below counts the delay down to zero.
            this.buttonGerarCodigo.IsEnabled = false;

            delay_gerar_codigo = 30;

            // The callback runs every second: returning true schedules another tick and false
            // stops the timer. Starting at 30, ticks 1 to 30 show 29 down to 0, and tick 31
            // restores the plain text and re-enables the button, about 31 seconds after the call.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (delay_gerar_codigo > 0)
                {
                    delay_gerar_codigo--;

                    this.buttonGerarCodigo.Text = $"ENVIAR NOVAMENTE ({delay_gerar_codigo})";

                    return true;
                }
                else
                {
                    this.buttonGerarCodigo.Text = "ENVIAR NOVAMENTE";
                    this.buttonGerarCodigo.IsEnabled = true;

                    return false;
                }
            });
        }
    }
}
