/*
 * One card entry: its photo as text and its last digits.
 */
namespace Cydelia.Utils.ViewModels
{
    public class ItemCartaoViewModel
    {
        public string FotoCartao { get; set; }
        public string UltimosDigitosCartao { get; set; }
    }
}
