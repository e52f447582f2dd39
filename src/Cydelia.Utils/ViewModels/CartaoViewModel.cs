/*
 * Card choice with an Id and a display name.
 */
namespace Cydelia.Utils.ViewModels
{
    public class CartaoViewModel
    {
        public int Id { get; set; }
        public string Nome { get; set; }
    }
}
