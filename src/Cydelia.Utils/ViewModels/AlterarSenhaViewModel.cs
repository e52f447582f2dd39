/*
 * Password change request: a customer Id plus the old and new password text.
 */
namespace Cydelia.Utils.ViewModels
{
    public class AlterarSenhaViewModel
    {
        public int Id { get; set; }
        public string SenhaAntiga { get; set; }
        public string NovaSenha { get; set; }
    }
}
