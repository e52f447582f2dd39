// Stands in for Jarvis.Utils.Encrypt: SHA1 of the UTF-8 text as lowercase hex.
using System.Security.Cryptography;
using System.Text;

namespace Jarvis.Utils
{
    public static class Encrypt
    {
        public static string ToSHA1Encode(this string texto)
        {
            if (texto == null)
                return null;

            var hash = SHA1.HashData(Encoding.UTF8.GetBytes(texto));
            var resultado = new StringBuilder(hash.Length * 2);

            foreach (var b in hash)
                resultado.Append(b.ToString("x2"));

            return resultado.ToString();
        }
    }
}
