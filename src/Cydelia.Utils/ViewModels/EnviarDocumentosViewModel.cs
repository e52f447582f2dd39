/*
 * Document upload for one bill: three photos as text and a list of cards, with MaxCartoes
 * alongside.
 */
using System.Collections.Generic;

namespace Cydelia.Utils.ViewModels
{
    public class EnviarDocumentosViewModel
    {
        public int ContaId { get; set; }
        public int ClienteId { get; set; }
        public int MaxCartoes { get; set; }
        public string FotoDocumento { get; set; }
        public string FotoSelfie { get; set; }
        public string FotoEndereco { get; set; }
        /// <summary>
        /// This starts empty, so Add needs no null check unless the list is replaced.
        /// </summary>
        public List<ItemCartaoViewModel> Cartoes { get; set; } = new List<ItemCartaoViewModel>();
    }
}
