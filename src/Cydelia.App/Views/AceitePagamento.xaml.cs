/*
 * Shows a payment acknowledgement page. The constructor fills in a statement from the amount, bill
 * description and customer name it is given, and the button returns to the previous page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cydelia.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AceitePagamento : ContentPage
    {
        public AceitePagamento(string valor, string descricao, string cliente)
        {
            InitializeComponent();
            // The amount and description are inserted as given, with no formatting.
            textTermo.Text = "Reconheço a dívida de " + valor + ", paga através de meu(s) cartão(ões) de crédito, para quitação do boleto " + descricao + ", me responsabilizando integralmente por eventual estorno ou cancelamento por parte da operadora do cartão.";
            textNome.Text = "Ass.: " + cliente;
        }

        async void MaterialButton_Clicked(object sender, System.EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
