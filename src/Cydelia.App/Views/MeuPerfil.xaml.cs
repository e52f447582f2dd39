/*
 * Profile screen that refreshes the name and CPF from Settings.Cliente each time it is shown, and
 * opens AlterarSenha from its button.
 */
using System;
using Cydelia.App.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cydelia.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeuPerfil : ContentPage
    {
        public MeuPerfil()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // With no stored customer, the name label is cleared and the CPF line reads just "CPF:
            // ".
            labelNome.Text = Settings.Cliente?.Nome;
            labelCpf.Text = $"CPF: {Settings.Cliente?.Cpf}";
            base.OnAppearing();
        }

        async void ButtonAlterarSenha_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new AlterarSenha());
        }
    }
}
