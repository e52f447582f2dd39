/*
 * Runs the password recovery form. On a button tap it checks the CPF and mobile fields and asks
 * for confirmation. It then posts both values, trimmed and lower-cased, while a loading indicator
 * shows. A null response is reported as a connection failure; otherwise the server's message is
 * shown, and the page closes only on success.
 */
using Jarvis.Components.Xamarin.Forms.Pages;
using Jarvis.Connections.Http;
using Jarvis.Utils;
using System;
using Cydelia.Utils.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cydelia.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecuperarSenha : LoadingPage
    {
        public RecuperarSenha()
        {
            InitializeComponent();
        }

        async void MaterialButton_Clicked(object sender, EventArgs e)
        {
            // An invalid field ends the handler silently; no message is shown here.
            if (!textCPF.IsValid)
                return;

            if (!textCelular.IsValid)
                return;

            if (!await DisplayAlert(null, "Confirmar a recuperação de senha?", "SIM", "NÃO"))
                return;

            await ShowLoading();

            var input = new RecuperarSenhaViewModel()
            {
                Cpf = textCPF.Text.TrimToLower(),
                Celular = textCelular.Text.TrimToLower()
            };

            var response = await HttpAdapter.PostAsync<JsonResponse>(
                "https://api.servidor.example/",
                "auth/recuperar_senha/",
                input);

            // Hidden before the branches, so every outcome below, including a null response,
            // leaves the indicator closed.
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

            await DisplayAlert(null, response.Message, "OK");
            // Runs after the success alert is dismissed, returning to the previous page.
            await Navigation.PopAsync();
        }
    }
}
