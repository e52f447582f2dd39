/*
 * Individual sign-up request that bundles personal data, password and confirmation code with a
 * first bill and its installments; money amounts are text and Taxa is a double.
 */
using System;

namespace Cydelia.Utils.ViewModels
{
    public class CadastrarClientePfViewModel
    {
        public string Nome { get; set; }
        public string Cpf { get; set; }
        /// <summary>
        /// This defaults to DateTime.MinValue when the sender leaves it out.
        /// </summary>
        public DateTime DataNascimento { get; set; }
        public string Celular { get; set; }
        public string Email { get; set; }
        public string Senha { get; set; }
        public string Valor { get; set; }
        public int QntParcelas { get; set; }
        public string ValorParcela { get; set; }
        public double Taxa { get; set; }
        public string ContaPagamento { get; set; }
        public string Descricao { get; set; }
        public string CodigoConfirmacao { get; set; }
    }
}
