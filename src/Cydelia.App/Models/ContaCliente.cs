/*
 * Pairs a client id with its account status; the constructor requires both, and both stay settable
 * afterwards.
 */
using Cydelia.Utils;

namespace Cydelia.App.Models
{
    public class ContaCliente
    {
        public ContaCliente(int clienteId, StatusContaCliente status)
        {
            ClienteId = clienteId;
            Status = status;
        }

        public int ClienteId { get; set; }
        public StatusContaCliente Status { get; set; }
    }
}
