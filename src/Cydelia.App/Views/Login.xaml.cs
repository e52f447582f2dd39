/*
 * Handles the login screen: the login button checks the CPF and password fields, shows a loading
 * indicator, and posts the credentials with the App Center install id to the auth endpoint. On
 * success it stores the returned client in Settings and navigates to Home. The other buttons and
 * the recovery link each push a separate page.
 */
using Jarvis.Components.Xamarin.Forms.Pages;
using Jarvis.Components.Xamarin.Forms.Utils;
using Jarvis.Connections.Http;
using Jarvis.Utils;
using Microsoft.AppCenter;
using Cydelia.App.Models;
using Cydelia.App.Utils;
using Cydelia.Utils.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cydelia.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : LoadingPage
    {
        public Login()
        {
            InitializeComponent();
        }

        async void LinkRecuperarSenha_Clicked(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new RecuperarSenha());
        }

        async void ButtonLogin_Clicked(object sender, System.EventArgs e)
        {
            // Either invalid field ends the handler silently, before any loading indicator
            // appears.
            if (!textCPF.IsValid)
                return;

            if (!textSenha.IsValid)
                return;

            await ShowLoading();

            // A null install id leaves DispositivoId null instead of throwing.
            var installId = await AppCenter.GetInstallIdAsync();

            var model = new LoginViewModel
            {
                CPF = this.textCPF.Text.TrimToLower(),
                Senha = this.textSenha.Text.TrimToLower().ToSHA1Encode(),
                DispositivoId = installId?.ToString()
            };

            var response = await HttpAdapter.PostAsync<JsonResponse>("https://api.service.example/", "auth/login/", model);

            // Hidden before branching, so every outcome below leaves the loading state.
            await HideLoading();

            // A null response is reported as a connection failure, and a non-success response
            // shows the server's own message.
            if (response == null)
                await DisplayAlert(null, "Não foi possível se conectar ao servidor. Por favor, tente novamente.", "OK");
            else if (!response.IsSuccess)
                await DisplayAlert(null, response.Message, "OK");
            else
            {
                Settings.Cliente = response.Deserialize<Cliente>();

                await Navigation.PopAllTo(new Home());
            }
        }

        async void ButtonFazerSimulacao_Clicked(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new FazerSimulacao());
        }

        async void ButtonCriarConta_Clicked(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new CriarConta());
        }

        async void ButtonSimularEmprestimo_Clicked(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new SimularEmprestimo());
        }
    }
}
