// Stands in for Jarvis's CPF/CNPJ check: the check digits, on digits only, all-equal digits refused.
using System.Linq;

namespace Jarvis.Utils
{
    public static class Documento
    {
        public static string Digitos(string texto)
        {
            return texto == null ? string.Empty : new string(texto.Where(char.IsDigit).ToArray());
        }

        public static bool CpfValido(string cpf)
        {
            var d = Digitos(cpf);

            if (d.Length != 11 || d.Distinct().Count() == 1)
                return false;

            return d[9] - '0' == DigitoVerificador(d.Substring(0, 9), new[] { 10, 9, 8, 7, 6, 5, 4, 3, 2 })
                && d[10] - '0' == DigitoVerificador(d.Substring(0, 10), new[] { 11, 10, 9, 8, 7, 6, 5, 4, 3, 2 });
        }

        public static bool CnpjValido(string cnpj)
        {
            var d = Digitos(cnpj);

            if (d.Length != 14 || d.Distinct().Count() == 1)
                return false;

            return d[12] - '0' == DigitoVerificador(d.Substring(0, 12), new[] { 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 })
                && d[13] - '0' == DigitoVerificador(d.Substring(0, 13), new[] { 6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 });
        }

        private static int DigitoVerificador(string digitos, int[] pesos)
        {
            var soma = 0;

            for (int i = 0; i < pesos.Length; i++)
                soma += (digitos[i] - '0') * pesos[i];

            var resto = soma % 11;

            return resto < 2 ? 0 : 11 - resto;
        }
    }
}
