/*
 * Display row for one bill. Money, dates and the operation number are already formatted as text.
 * It carries a status text with its colour, links for UrlConta, the receipt and Cielo
 * authentication, and Pode flags that tell the view which actions to offer.
 */
namespace Cydelia.Utils.ViewModels
{
    public class ListarContaViewModel
    {
        public int Id { get; set; }
        public string Descricao { get; set; }
        public string ValorConta { get; set; }
        public int QntParcelas { get; set; }
        public string ValorParcela { get; set; }
        public string StatusTexto { get; set; }
        public string Cor { get; set; }
        public string NumeroOperacao { get; set; }
        public string DataCriacao { get; set; }
        public string Observacao { get; set; }
        public bool TemObservacao { get; set; }
        public string ValorPagar { get; set; }
        public string UrlConta { get; set; }
        public string UrlComprovantePagamento { get; set; }
        public string CieloAuthenticationUrl { get; set; }
        public int CartaoId { get; set; }
        public bool PodeDeletar { get; set; }
        public bool PodeEnviarDocumentos { get; set; }
        public bool PodeRealizarPagamento { get; set; }
        public bool PodeAbrirComprovante { get; set; }
        public bool PodeAutenticarPagamento { get; set; }
        public bool PodeConfirmarPagamento { get; set; }
    }
}
