/*
 * Login request: CPF, password and the device id sent with them.
 */
namespace Cydelia.Utils.ViewModels
{
    public class LoginViewModel
    {
        public string CPF { get; set; }
        public string Senha { get; set; }
        public string DispositivoId { get; set; }
    }
}
