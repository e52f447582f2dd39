/*
 * Changes the signed-in customer's password. The button handler checks the three input fields,
 * then hashes the old and new passwords with SHA-1. It posts them with the customer id from
 * Settings and shows the server's message, closing the page only on success.
 */
using Jarvis.Components.Xamarin.Forms.Pages;
using Jarvis.Connections.Http;
using Jarvis.Utils;
using Cydelia.App.Utils;
using Cydelia.Utils.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cydelia.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlterarSenha : LoadingPage
    {
        public AlterarSenha()
        {
            InitializeComponent();
        }

        async void MaterialButton_Clicked(object sender, System.EventArgs e)
        {
            // If any field is invalid, the handler stops silently before the loading indicator
            // appears.
            if (!textSenhaAntiga.IsValid) return;
            if (!textNovaSenha.IsValid) return;
            if (!textConfirmarSenha.IsValid) return;
            await ShowLoading();
            // The text is trimmed and lowercased before hashing, so entries that differ only in
            // case or outer spaces send the same hash.
            var request = new AlterarSenhaViewModel
            {
                Id = Settings.Cliente.Id,
                SenhaAntiga = Encrypt.ToSHA1Encode(textSenhaAntiga.Text.TrimToLower()),
                NovaSenha = Encrypt.ToSHA1Encode(textNovaSenha.Text.TrimToLower())
            };
            var response = await HttpAdapter.PostAsync<Jarvis.Utils.JsonResponse>("https://api.payments.example/", "auth/alterar_senha/", request);
            // The loading indicator is hidden before any alert, on every path.
            await HideLoading();
            // A null response is reported as a connection failure.
            if (response == null)
            {
                await DisplayAlert(null, "Não foi possível se conectar ao servidor. Por favor, tente novamente.", "OK");
            }
            else if (!response.IsSuccess)
            {
                await DisplayAlert(null, response.Message, "OK");
            }
            else
            {
                await DisplayAlert(null, response.Message, "OK");
                await Navigation.PopAsync();
            }
        }
    }
}
