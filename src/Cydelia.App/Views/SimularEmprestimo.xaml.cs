using System;
using Jarvis.Utils;
using Cydelia.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cydelia.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SimularEmprestimo : ContentPage
    {
        /// <summary>
        /// The defaults match PF, since tipo_cliente starts at 0: steps of 100 up to 500, in one
        /// installment.
        /// </summary>
        private TipoCliente tipo_cliente;
        private double valor_emprestimo;
        private int step_emprestimo = 100;
        private int max_emprestimo = 500;
        private int qnt_parcela = 1;


        public SimularEmprestimo()
        {
            InitializeComponent();
        }

        private void ButtonTipo_Clicked(object sender, EventArgs e)
        {
            if (sender is Jarvis.Components.Xamarin.Forms.Views.MaterialButton button)
            {
                foreach (var item in gridTipo.Children)
                {
                    if (item is Jarvis.Components.Xamarin.Forms.Views.MaterialButton b)
                        b.BackgroundColor = Color.FromHex("#15B897");
                }
                button.BackgroundColor = Color.FromHex("#28324E");

                // CommandParameter must be the numeric TipoCliente, 0 or 1, or int.Parse throws.
                // Any other number keeps the current limits.
                tipo_cliente = (TipoCliente)int.Parse(button.CommandParameter.ToString());
                switch (tipo_cliente)
                {
                    case TipoCliente.PF:
                        step_emprestimo = 100;
                        max_emprestimo = 500;
                        stepper.Increment = step_emprestimo;
                        // The slider and the stepper share one maximum so that they stay in the
                        // same range.
                        slider.Maximum = stepper.Maximum = max_emprestimo;
                        break;
                    case TipoCliente.PJ:
                        step_emprestimo = 500;
                        max_emprestimo = 5000;
                        stepper.Increment = step_emprestimo;
                        slider.Maximum = stepper.Maximum = max_emprestimo;
                        break;
                    default:
                        break;
                }

                CalculaEmprestimo();
            }
        }

        private void Slider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // The value snaps to the step: with a step of 500, 1240 becomes 1000. Halfway values
            // round to even, so 250 gives 0 and 750 gives 1000.
            var resta = Math.Round(e.NewValue / step_emprestimo);
            // When the value changes, setting stepper.Value raises Stepper_ValueChanged, which
            // updates the amount label.
            stepper.Value = slider.Value = valor_emprestimo = resta * step_emprestimo;
            CalculaEmprestimo();
        }

        private void Stepper_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            valor_emprestimo = e.NewValue;
            slider.Value = valor_emprestimo;
            labelValorEmprestimo.Text = valor_emprestimo.ToCash(0);
            CalculaEmprestimo();
        }

        private void ButtonParcela_Clicked(object sender, EventArgs e)
        {
            if (sender is Jarvis.Components.Xamarin.Forms.Views.MaterialButton button)
            {
                foreach (var item in gridParcelas.Children)
                {
                    if (item is Jarvis.Components.Xamarin.Forms.Views.MaterialButton b)
                        b.BackgroundColor = Color.FromHex("#15B897");
                }
                button.BackgroundColor = Color.FromHex("#28324E");

                qnt_parcela = int.Parse(button.CommandParameter.ToString());

                CalculaEmprestimo();
            }
        }

        private async void ButtonContratar_Clicked(object sender, EventArgs e)
        {
            // Only PF and PJ open a page. Any other value does nothing.
            switch (tipo_cliente)
            {
                case TipoCliente.PF:
                    await Navigation.PushAsync(new CriarContaPF());
                    break;
                case TipoCliente.PJ:
                    await Navigation.PushAsync(new CriarContaPJ());
                    break;
            }
        }

        private void CalculaEmprestimo()
        {
            // Double division: 1000 over 4 gives 250. A zero qnt_parcela would give Infinity
            // rather than throw.
            var valor_parcela = valor_emprestimo / qnt_parcela;

            // The 0 prefix is literal: 4 shows as "04" and 12 as "012".
            labelQntParcela.Text = $"0{qnt_parcela} parcela(s)";
            labelValorParcela.Text = valor_parcela.ToCash(0);
        }
    }
}
