/*
 * Line-of-business options with Portuguese labels in Description attributes, numbered 0 to 5 in
 * declaration order, with Outros last.
 */
using System.ComponentModel;

namespace Cydelia.Utils
{
    public enum RamoAtividade
    {
        [Description("Alimentação")]
        Alimentacao,

        [Description("Vestuário")]
        Vestuario,

        [Description("Saúde")]
        Saude,

        [Description("Educação")]
        Educacao,

        [Description("Tecnologia")]
        Tecnologia,

        [Description("Outros")]
        Outros
    }
}
