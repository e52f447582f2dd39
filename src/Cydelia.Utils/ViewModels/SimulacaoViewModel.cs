/*
 * Installment simulation: a double total, the count, the installment value as text, and the rate.
 */
namespace Cydelia.Utils.ViewModels
{
    public class SimulacaoViewModel
    {
        public double ValorTotal { get; set; }
        public int QntParcelas { get; set; }
        public string ValorParcela { get; set; }
        public double Taxa { get; set; }
    }
}
