/*
 * Business type options with Description labels, numbered 0 to 4; ComercioVarejista, as zero, is
 * what an unset field reads as.
 */
using System.ComponentModel;

namespace Cydelia.Utils
{
    public enum TipoEmpresa
    {
        [Description("Comércio varejista")]
        ComercioVarejista,

        [Description("Comércio atacadista")]
        ComercioAtacadista,

        [Description("Indústria")]
        Industria,

        [Description("Prestação de serviços")]
        PrestacaoServicos,

        [Description("Profissional liberal")]
        Profissional
    }
}
