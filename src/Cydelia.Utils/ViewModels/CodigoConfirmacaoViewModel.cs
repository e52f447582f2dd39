/*
 * Contact details of the person asking for a confirmation code.
 */
namespace Cydelia.Utils.ViewModels
{
    public class CodigoConfirmacaoViewModel
    {
        public string Nome { get; set; }
        public string Celular { get; set; }
        public string Cpf { get; set; }
        public string Email { get; set; }
    }
}
