/*
 * Bill status options with Description labels, numbered 0 to 2 in declaration order.
 */
using System.ComponentModel;

namespace Cydelia.Utils
{
    public enum StatusContaCliente
    {
        [Description("Aberta")]
        Aberta,

        [Description("Finalizada")]
        Fimalizada,

        [Description("Requisitando empréstimo ou refinanciamento")]
        RequisitandoEmprestimoOuRefinanciamento
    }
}
