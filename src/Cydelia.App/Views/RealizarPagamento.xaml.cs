/*
 * Drives a payment screen for one account. On load it asks the server whether a payment may be
 * sent, then fills in the amounts, saved cards, card brand choices and billing address.
 * Sincronizar is the shared loader, and it runs again after a payment is declined. ShowLoading and
 * HideLoading wrap both that load and the submit. The CEP field fills the address fields from a
 * postal-code lookup, and the submit posts every field in one view model whose reply depends on
 * the chosen brand.
 */
using Jarvis.Connections.Http;
using Jarvis.Utils;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cydelia.App.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cydelia.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RealizarPagamento
    {
        /// <summary>
        /// The account being paid. Its Id goes into both requests, and its ValorPagar and Descricao
        /// are passed to the terms page.
        /// </summary>
        readonly Cydelia.Utils.ViewModels.ListarContaViewModel conta;

        public RealizarPagamento(Cydelia.Utils.ViewModels.ListarContaViewModel conta)
        {
            InitializeComponent();

            this.conta = conta;
        }

        protected override async void OnLoad()
        {
            // Sincronizar is awaited before base.OnLoad, so the base load runs only after the form
            // is filled or an error alert has been dismissed.
            await Sincronizar();

            base.OnLoad();
        }

        async Task Sincronizar()
        {
            await ShowLoading();

            var response = await HttpAdapter.GetAsync<Jarvis.Utils.JsonResponse>(
                 uri: "https://api.pagamentos.example/",
                 path: "conta/enviar_pagamento_permitido/" + $"?conta_id={conta.Id}&cliente_id={Settings.Cliente.Id}"
             );

            // A null response means no reply was obtained, so the page closes because there is
            // nothing to fill.
            if (response == null)
            {
                await DisplayAlert(null, "Não foi possível se conectar ao servidor. Por favor, tente novamente.", "OK");
                await Navigation.PopAsync();
            }
            else if (!response.IsSuccess)
            {
                await DisplayAlert(null, response.Message, "OK");
                // Only a failure whose message starts with this prefix closes the page. Any other
                // failure leaves the empty form open.
                if (response.Message.StartsWith("Nosso horário de funcionamento"))
                {
                    await Navigation.PopAsync();
                }
            }
            else
            {
                var viewModel = response.Deserialize<Cydelia.Utils.ViewModels.EnviarPagamentoViewModel>();
                textValorPagar.Text = $"Valor a pagar: {viewModel.ValorPagar.ToCash()}";
                textValorPagoMomento.Text = $"Valor pago até o momento: {viewModel.ValorPagoMomento.ToCash()}";

                // Remaining balance: for example, 150.00 due minus 50.00 already paid shows
                // 100.00.
                textValorFaltaPagar.Text = $"Valor que falta pagar: {(viewModel.ValorPagar - viewModel.ValorPagoMomento).ToCash()}";
                radioCartao.ItemsSource = viewModel.Cartoes;
                radioBandeira.ItemsSource = new List<string>
                {
                    "Visa",
                    "Master",
                    "Hipercard",
                    "Hiper",
                    "Elo",
                    "Amex",
                    "Diners",
                    "JCB",
                    "Aura"
                };

                // With exactly one saved card, the amount to pay is locked to the full remaining
                // balance. Each operand is formatted with ToCash and parsed back with CashToNumber
                // before the subtraction.
                if (viewModel.Cartoes.Count == 1)
                {
                    textValorDesejaPagar.Text = (viewModel.ValorPagar.ToCash().CashToNumber() - viewModel.ValorPagoMomento.ToCash().CashToNumber()).ToCash();
                    textValorDesejaPagar.IsEnabled = false;
                }

                textCEP.Text = viewModel.Cep;
                textRua.Text = viewModel.Rua;
                textBairro.Text = viewModel.Bairro;
                textCidade.Text = viewModel.Cidade;
                textEstado.Text = viewModel.Estado;
                textNumero.Text = viewModel.Numero;
                textComplemento.Text = viewModel.Complemento;
            }

            await HideLoading();
        }

        async void TextCEP_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A masked CEP such as 01001-000 is 9 characters, so the lookup starts once the code
            // looks complete. Every later change at that length or longer triggers another lookup
            // and overwrites the street, district, city and state.
            if (e.NewTextValue.Length >= 9)
            {
                var response = await Jarvis.ViaCEP.ViaCEPClient.SearchAsync(e.NewTextValue);
                textRua.Text = response.Rua;
                textBairro.Text = response.Bairro;
                textCidade.Text = response.Cidade;
                textEstado.Text = response.UF;
            }
        }

        async void LinkLabel_ContentClicked(object sender, EventArgs e)
        {
            // The terms page receives the account's own ValorPagar, not the remaining balance
            // shown on this screen.
            await Navigation.PushAsync(new AceitePagamento(conta.ValorPagar, conta.Descricao, Settings.Cliente.Nome));
        }

        async void ButtonEnviar_Clicked(object sender, EventArgs e)
        {
            // Any invalid control stops the submission silently, before the loading indicator
            // appears. Numero and Complemento are not part of this check.
            if (!radioCartao.IsValid ||
                !radioBandeira.IsValid ||
                !textNumeroCartao.IsValid ||
                !textValidade.IsValid ||
                !textCodigoSeguranca.IsValid ||
                !textNomeCartao.IsValid ||
                !textValorDesejaPagar.IsValid ||
                !textCpfTitular.IsValid ||
                !textCEP.IsValid ||
                !textRua.IsValid ||
                !textBairro.IsValid ||
                !textCidade.IsValid ||
                !textEstado.IsValid
            )
            {
                return;
            }
            await ShowLoading();

            var vModel = new Cydelia.Utils.ViewModels.EnviarPagamentoViewModel
            {
                ContaId = conta.Id,
                ClienteId = Settings.Cliente.Id,
                CartaoId = (radioCartao.SelectedItem as Cydelia.Utils.ViewModels.CartaoViewModel).Id,
                NomeCartao = textNomeCartao.Text,
                BandeiraCartao = radioBandeira.SelectedText,
                NumeroCartao = textNumeroCartao.Text,
                ValidadeCartao = textValidade.Text,
                CodigoSegurancaCartao = textCodigoSeguranca.Text,
                ValorDesejaPagar = textValorDesejaPagar.Text,
                CpfTitular = textCpfTitular.Text,
                Cep = textCEP.Text,
                Rua = textRua.Text,
                Bairro = textBairro.Text,
                Cidade = textCidade.Text,
                Estado = textEstado.Text,
                Numero = textNumero.Text,
                Complemento = textComplemento.Text
            };

            var response = await HttpAdapter.PostAsync<Jarvis.Utils.JsonResponse>(
                uri: "https://api.pagamentos.example/",
                path: "conta/enviar_pagamento/",
                content: vModel
            );

            if (response == null)
            {
                await DisplayAlert(null, "Não foi possível se conectar ao servidor. Por favor, tente novamente.", "OK");
            }
            else if (!response.IsSuccess)
            {
                await DisplayAlert(null, response.Message, "OK");
            }
            else if (radioBandeira.SelectedText == "Visa" || radioBandeira.SelectedText == "Master")
            {
                Device.OpenUri(new Uri(response.Deserialize<string>()));
                await Navigation.PopAsync();
            }
            else
            {
                // For every other brand the payload is a bool. True shows the message and closes
                // the page. False shows the message and reloads the form through Sincronizar,
                // which shows and hides its own loading indicator before the HideLoading below.
                if (response.Deserialize<bool>())
                {
                    await DisplayAlert(null, response.Message, "OK");
                    await Navigation.PopAsync();
                }
                else
                {
                    await DisplayAlert(null, response.Message, "OK");
                    await Sincronizar();
                }
            }

            // Runs on every branch after a request, including after the page has been popped.
            await HideLoading();
        }

    }
}
