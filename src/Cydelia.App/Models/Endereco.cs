/*
 * Data record for a postal address linked to a customer through ClienteId, with every other field,
 * Numero included, kept as text.
 */
namespace Cydelia.App.Models
{
    public class Endereco
    {
        public int ClienteId { get; set; }
        public string Cep { get; set; }
        public string Rua { get; set; }
        public string Bairro { get; set; }
        public string Cidade { get; set; }
        public string Uf { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
    }
}
