/*
 * Password recovery request pairing a CPF with a mobile number.
 */
namespace Cydelia.Utils.ViewModels
{
    public class RecuperarSenhaViewModel
    {
        public string Cpf { get; set; }
        public string Celular { get; set; }
    }
}
