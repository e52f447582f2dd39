/*
 * Account-creation start page where the user taps one of the buttons in gridTipo to pick a client
 * type, which highlights that button, records the type and swaps the illustration; the request
 * button then pushes the PF or PJ sign-up page for the recorded type.
 */
using Jarvis.Components.Xamarin.Forms.Views;
using System;
using Cydelia.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cydelia.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CriarConta : Jarvis.Components.Xamarin.Forms.Pages.LoadingPage
    {
        /// <summary>
        /// Set only by ButtonTipo_Clicked; until then it holds the enum's default value.
        /// </summary>
        private TipoCliente TipoCliente;

        public CriarConta()
		{
			InitializeComponent ();
        }

        private void ButtonTipo_Clicked(object sender, EventArgs e)
        {
            if (sender is MaterialButton button)
            {
                // Resets every button in the grid to the unselected colour first, so only the
                // clicked one stays highlighted.
                foreach (var v in gridTipo.Children)
                    if (v is MaterialButton button2)
                        button2.BackgroundColor = Color.FromHex("#15B897");

                button.BackgroundColor = Color.FromHex("#28324E");

                // CommandParameter must be an integer string matching a TipoCliente value;
                // int.Parse throws on anything else.
                TipoCliente = (TipoCliente)int.Parse(button.CommandParameter.ToString());

                switch (TipoCliente)
                {
                    case TipoCliente.PessoaFisica: imgTipo.Source = ImageSource.FromFile("img_pf"); break;
                    case TipoCliente.PessoaJuridica: imgTipo.Source = ImageSource.FromFile("img_pj"); break;
                }
            }
        }

        private async void ButtonSoliciteAqui_Clicked(object sender, EventArgs e)
        {
            // Any other value, including an unmatched default, leaves the user on this page.
            switch(TipoCliente)
            {
                case TipoCliente.PessoaFisica: await Navigation.PushAsync(new CriarContaPF()); break;
                case TipoCliente.PessoaJuridica: await Navigation.PushAsync(new CriarContaPJ()); break;
            }
        }
    }
}
