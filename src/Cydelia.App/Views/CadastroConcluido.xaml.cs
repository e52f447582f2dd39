/*
 * Shows a registration-complete page whose visible layout depends on the client type passed in,
 * and leads to a new Login page when its button is clicked.
 */
using System;
using Cydelia.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Jarvis.Components.Xamarin.Forms.Utils;

namespace Cydelia.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CadastroConcluido : ContentPage
    {
        public CadastroConcluido(TipoCliente tipo)
        {
            InitializeComponent();

            // Only the PF and PJ cases make a layout visible; any other value leaves both layouts
            // unchanged.
            switch (tipo)
            {
                case TipoCliente.PF:
                    layoutPF.IsVisible = true;
                    break;
                case TipoCliente.PJ:
                    layoutPJ.IsVisible = true;
                    break;
            }
        }

        async void Button_Clicked(System.Object sender, System.EventArgs e)
        {
            // A new Login instance is created on every click.
            await Navigation.PopAllTo(new Login());
        }
	}
}
