// Stands in for Jarvis.ViaCEP: asks the ViaCEP service (https://viacep.com.br/ws/{cep}/json/) through HttpAdapter.
// Unknown or unreachable CEP -> an answer with empty strings.
using System.Threading.Tasks;
using Jarvis.Connections.Http;
using Jarvis.Utils;

namespace Jarvis.ViaCEP
{
    public static class ViaCEPClient
    {
        public static async Task<ResultadoCEP> SearchAsync(string cep)
        {
            var digitos = Documento.Digitos(cep);
            var resultado = new ResultadoCEP();

            if (digitos.Length != 8)
                return resultado;

            var resposta = await HttpAdapter.GetAsync<RespostaViaCEP>("https://viacep.com.br/", $"ws/{digitos}/json/");

            if (resposta == null || resposta.Erro)
                return resultado;

            resultado.Rua = resposta.Logradouro ?? string.Empty;
            resultado.Bairro = resposta.Bairro ?? string.Empty;
            resultado.Cidade = resposta.Localidade ?? string.Empty;
            resultado.UF = resposta.Uf ?? string.Empty;

            return resultado;
        }

        private class RespostaViaCEP
        {
            public string Logradouro { get; set; }
            public string Bairro { get; set; }
            public string Localidade { get; set; }
            public string Uf { get; set; }
            public bool Erro { get; set; }
        }
    }

    public class ResultadoCEP
    {
        public string Rua { get; set; } = string.Empty;
        public string Bairro { get; set; } = string.Empty;
        public string Cidade { get; set; } = string.Empty;
        public string UF { get; set; } = string.Empty;
    }
}
