/*
 * Address lookup result whose properties are named after the ViaCEP service's JSON fields.
 */
namespace Cydelia.App.Models
{
    public class ViaCEP
    {
        public string Logradouro { get; set; }
        public string Bairro { get; set; }
        public string Localidade { get; set; }
        public string UF { get; set; }
    }
}
