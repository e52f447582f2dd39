/*
 * A card payment for one bill. It holds the amounts due and already paid, a list of cards to
 * choose from, the billing address, the chosen CartaoId with the card's printed data, and the
 * amount to pay.
 */
using System.Collections.Generic;

namespace Cydelia.Utils.ViewModels
{
    public class EnviarPagamentoViewModel
    {
        public double ValorPagar { get; set; }
        public double ValorPagoMomento { get; set; }
        /// <summary>
        /// This has no initializer, so it stays null unless it is set.
        /// </summary>
        public List<CartaoViewModel> Cartoes { get; set; }
        public string Cep { get; set; }
        public string Rua { get; set; }
        public string Bairro { get; set; }
        public string Cidade { get; set; }
        public string Estado { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public int ContaId { get; set; }
        public int ClienteId { get; set; }
        public int CartaoId { get; set; }
        public string NomeCartao { get; set; }
        public string BandeiraCartao { get; set; }
        public string NumeroCartao { get; set; }
        public string ValidadeCartao { get; set; }
        public string CodigoSegurancaCartao { get; set; }
        /// <summary>
        /// The amount the payer wants to pay, kept as text, unlike the double totals above.
        /// </summary>
        public string ValorDesejaPagar { get; set; }
        public string CpfTitular { get; set; }
    }
}
