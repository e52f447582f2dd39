/*
 * Customer type. PF and PJ alias PessoaFisica and PessoaJuridica (0 and 1), so ToString may return
 * either name.
 */
using System.ComponentModel;

namespace Cydelia.Utils
{
    public enum TipoCliente
    {
        [Description("Pessoa física")]
        PessoaFisica = 0,

        [Description("Pessoa jurídica")]
        PessoaJuridica = 1,

        [Description("Pessoa física")]
        PF = 0,

        [Description("Pessoa jurídica")]
        PJ = 1
    }
}
