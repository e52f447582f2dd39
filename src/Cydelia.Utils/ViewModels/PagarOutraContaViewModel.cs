/*
 * Request to add another bill for customer ClienteId, with its amount, installments, rate,
 * ContaPagamento and description.
 */
namespace Cydelia.Utils.ViewModels
{
    public class PagarOutraContaViewModel
    {
        public int ClienteId { get; set; }
        public string Valor { get; set; }
        public int QntParcelas { get; set; }
        public string ValorParcela { get; set; }
        public double Taxa { get; set; }
        public string ContaPagamento { get; set; }
        public string Descricao { get; set; }
    }
}
