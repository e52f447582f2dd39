/*
 * Data record for one customer with no logic of its own, mixing person fields such as Cpf with
 * company fields such as Cnpj, RazaoSocial and the Cydelia.Utils enums.
 */
using Cydelia.Utils;

namespace Cydelia.App.Models
{
    public class Cliente
    {
        public int Id { get; set; }
        public string Nome { get; set; }
        public string Cpf { get; set; }
        public string Celular { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// If never set, this reads as ComercioVarejista, the zero member, which looks the same as
        /// a real choice.
        /// </summary>
        public TipoEmpresa TipoEmpresa { get; set; }
        public PorteEmpresa PorteEmpresa { get; set; }
        public string Cnpj { get; set; }
        public string Cep { get; set; }
        public string DispositivoId { get; set; }
        public string RazaoSocial { get; set; }
        public string NomeFantasia { get; set; }
        public RamoAtividade RamoAtividade { get; set; }
        public string DescricaoAtividade { get; set; }
        public string Telefone { get; set; }
        public string NomeSocio { get; set; }
    }
}
