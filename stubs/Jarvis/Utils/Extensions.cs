// Stands in for the extension methods of Jarvis.Utils that the Cydelia pages call
// (texto, dinheiro em R$, datas dd/MM/yyyy, descrições de enum, base64).
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Jarvis.Utils
{
    public static class Extensions
    {
        // Formato de dinheiro pt-BR montado à mão (não há ICU nesta máquina).
        private static readonly NumberFormatInfo Real = new NumberFormatInfo
        {
            CurrencySymbol = "R$",
            CurrencyDecimalSeparator = ",",
            CurrencyGroupSeparator = ".",
            CurrencyGroupSizes = new[] { 3 },
            CurrencyPositivePattern = 2,
            CurrencyNegativePattern = 9,
            NegativeSign = "-"
        };

        public static string TrimToLower(this string texto)
        {
            return texto?.Trim().ToLowerInvariant();
        }

        public static string TrimToUpper(this string texto)
        {
            return texto?.Trim().ToUpperInvariant();
        }

        public static string AllFirstCharToUpper(this string texto)
        {
            if (texto == null)
                return null;

            var palavras = texto.Split(' ');

            for (int i = 0; i < palavras.Length; i++)
            {
                if (palavras[i].Length > 0)
                    palavras[i] = palavras[i].Substring(0, 1).ToUpperInvariant() + palavras[i].Substring(1).ToLowerInvariant();
            }

            return string.Join(" ", palavras);
        }

        public static bool IsNullOrEmptyOrWhiteSpace(this string texto)
        {
            return string.IsNullOrWhiteSpace(texto);
        }

        // Lê "R$ 1.234,56", "1234,56", "150", "1.234" (e "1234.5"); vazio ou ilegível -> 0.
        public static double CashToNumber(this string texto)
        {
            if (string.IsNullOrWhiteSpace(texto))
                return 0;

            var limpo = new string(texto.Where(c => char.IsDigit(c) || c == ',' || c == '.' || c == '-').ToArray());
            var negativo = limpo.StartsWith("-");
            limpo = limpo.Replace("-", string.Empty);

            if (limpo.Contains(","))
            {
                limpo = limpo.Replace(".", string.Empty).Replace(",", ".");
            }
            else
            {
                var ultimoPonto = limpo.LastIndexOf('.');
                var casasDepoisDoPonto = limpo.Length - ultimoPonto - 1;
                var decimalComPonto = ultimoPonto >= 0 && limpo.IndexOf('.') == ultimoPonto && (casasDepoisDoPonto == 1 || casasDepoisDoPonto == 2);

                if (!decimalComPonto)
                    limpo = limpo.Replace(".", string.Empty);
            }

            if (!double.TryParse(limpo, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var numero))
                return 0;

            return negativo ? -numero : numero;
        }

        public static string ToCash(this double valor)
        {
            return valor.ToCash(2);
        }

        public static string ToCash(this double valor, int decimals)
        {
            return valor.ToString("C" + decimals, Real);
        }

        // dd/MM/yyyy exato; null quando não é uma data de verdade.
        public static DateTime? ToDate(this string texto)
        {
            if (DateTime.TryParseExact(texto?.Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var data))
                return data;

            return null;
        }

        public static string ToDescription(this Enum valor)
        {
            var nome = valor.ToString();
            var campo = valor.GetType().GetField(nome);
            var atributo = campo?.GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault() as DescriptionAttribute;

            return atributo?.Description ?? nome;
        }

        public static string Serialize(this byte[] bytes)
        {
            return bytes == null ? null : Convert.ToBase64String(bytes);
        }
    }
}
