// Stands in for Jarvis.Connections.Http.HttpAdapter: JSON over HTTP with Newtonsoft.
// Setting: environment variable CYDELIA_API_URL (e.g. http://127.0.0.1:5080/), read at every call; when set,
// the scheme, host and port of every request are replaced by it (path and query kept), so the Cydelia API,
// ViaCEP and Cielo hosts the pages name all reach the stand-in server.
// Answers default(T) when the server cannot be reached or the answer is not JSON.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Jarvis.Connections.Http
{
    public static class HttpAdapter
    {
        private static readonly HttpClient Cliente = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private static readonly JsonSerializerSettings Configuracao = new JsonSerializerSettings
        {
            DateParseHandling = DateParseHandling.None
        };

        public static async Task<T> GetAsync<T>(string uri, string path)
        {
            return await EnviarAsync<T>(new HttpRequestMessage(HttpMethod.Get, Endereco(uri, path)));
        }

        public static async Task<T> PostAsync<T>(string uri, string path, object content)
        {
            var requisicao = new HttpRequestMessage(HttpMethod.Post, Endereco(uri, path))
            {
                Content = new StringContent(JsonConvert.SerializeObject(content), Encoding.UTF8, "application/json")
            };

            return await EnviarAsync<T>(requisicao);
        }

        private static async Task<T> EnviarAsync<T>(HttpRequestMessage requisicao)
        {
            try
            {
                using (requisicao)
                using (var resposta = await Cliente.SendAsync(requisicao))
                {
                    var texto = await resposta.Content.ReadAsStringAsync();

                    return JsonConvert.DeserializeObject<T>(texto, Configuracao);
                }
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        private static Uri Endereco(string uri, string path)
        {
            var destino = new Uri((uri ?? string.Empty) + (path ?? string.Empty));
            var servidor = Environment.GetEnvironmentVariable("CYDELIA_API_URL");

            if (string.IsNullOrWhiteSpace(servidor))
                return destino;

            var baseServidor = new Uri(servidor);
            var prefixo = baseServidor.AbsolutePath.TrimEnd('/');

            return new UriBuilder(destino)
            {
                Scheme = baseServidor.Scheme,
                Host = baseServidor.Host,
                Port = baseServidor.Port,
                Path = prefixo + destino.AbsolutePath
            }.Uri;
        }
    }
}
