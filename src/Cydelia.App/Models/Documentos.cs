/*
 * Holds a client's document files as raw byte arrays, plus a client type that starts as
 * PessoaFisica.
 */
using Cydelia.Utils;

namespace Cydelia.App.Models
{
    public class Documentos
    {
        public Documentos()
        {
            this.TipoCliente = TipoCliente.PessoaFisica;
        }

        /// <summary>
        /// These arrays stay null until assigned, since the constructor only sets TipoCliente.
        /// </summary>
        public byte[] IdentidadeFrente { get; set; }
        public byte[] IdentidadeTras { get; set; }
        public byte[] ComprovanteEndereco { get; set; }
        public byte[] Selfie { get; set; }
        public byte[] Assinatura { get; set; }
        public TipoCliente TipoCliente { get; set; }
    }
}
