/*
 * Takes a bill amount and an installment count, checks them on the device, posts them to the
 * simulation endpoint and shows the installment offer that comes back. The contract button then
 * opens the account creation page. Focusing the amount field hides any earlier offer, so a changed
 * amount is not shown next to an old result.
 */
using Jarvis.Connections.Http;
using Jarvis.Utils;
using System;
using Cydelia.Utils.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cydelia.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FazerSimulacao : Jarvis.Components.Xamarin.Forms.Pages.LoadingPage
    {
        public FazerSimulacao()
        {
            InitializeComponent();
        }

        void TextValor_Focused(object sender, FocusEventArgs e)
        {
            layout.IsVisible = false;
            labelOferta.Text = null;
        }

        async void ButtonContratar_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new CriarContaPF());
        }

        async void ButtonSimular_Clicked(object sender, EventArgs e)
        {
            // The amount checks run in order: not positive, then below 60, then the field's own
            // validity flag. For example, an amount of 50 passes the first check and stops at the
            // second.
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
            // The installment count must parse as an integer from 2 to 12 inclusive, so 1 or 13
            // shows the range alert.
            if (!int.TryParse(textParcelas.Text, out int parcelas))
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
            // The loading overlay appears only after every check has passed. It is hidden as soon
            // as the post returns, before any alert.
            await ShowLoading();
            var viewModel = new SimulacaoViewModel
            {
                ValorTotal = textValor.Text.CashToNumber(),
                QntParcelas = parcelas
            };
            var response = await HttpAdapter.PostAsync<JsonResponse>("https://api.payments.example/", "cliente/simulacao_pf/", viewModel);
            await HideLoading();
            // A null response is treated as a connection failure, and an unsuccessful one shows
            // the server's own message.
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
            var result = response.Deserialize<SimulacaoViewModel>();
            // The count and installment value in the offer come from the server's reply, not from
            // what the user typed.
            labelOferta.Text = $"Sua conta pode ser parcelada em {result.QntParcelas}x de {result.ValorParcela} no cartão.";
            layout.IsVisible = true;
        }
    }
}
