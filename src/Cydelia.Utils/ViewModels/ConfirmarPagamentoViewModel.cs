/*
 * Ids that pick one customer, one bill and one card for confirmation.
 */
namespace Cydelia.Utils.ViewModels
{
    public class ConfirmarPagamentoViewModel
    {
        public int ClienteId { get; set; }
        public int ContaId { get; set; }
        public int CartaoId { get; set; }
    }
}
