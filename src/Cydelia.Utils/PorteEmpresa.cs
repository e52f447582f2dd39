/*
 * Company size options with display labels in Description attributes; their values run from 0 to 3
 * in declaration order.
 */
using System.ComponentModel;

namespace Cydelia.Utils
{
    public enum PorteEmpresa
    {
        [Description("Micro empresa")]
        MicroEmpresa,

        [Description("Empresa de pequeno porte")]
        EmpresaPequenoPorte,

        [Description("Empresa de médio porte")]
        EmpresaMedioPorte,

        [Description("Empresa de grande porte")]
        EmpresaGrandePorte
    }
}
