/*
 * Holds one loan's amounts, installment count, status and owning client id, with zeroed amounts
 * and one installment by default.
 */
namespace Cydelia.App.Models
{
    public class Emprestimo
    {
        public Emprestimo()
        {
            this.ValorSemJuros = 0.0;
            this.ValorComJuros = 0.0;
            this.Juros = 0.0;
            this.QntParcelas = 1;
            this.Status = 0;
        }

        public int Id { get; set; }
        public double ValorSemJuros { get; set; }
        /// <summary>
        /// Nothing here derives ValorComJuros from ValorSemJuros and Juros, so whoever sets them
        /// must keep them consistent.
        /// </summary>
        public double ValorComJuros { get; set; }
        public double Juros { get; set; }
        public int QntParcelas { get; set; }
        public int Status { get; set; }
        public int ClienteId { get; set; }
    }
}
