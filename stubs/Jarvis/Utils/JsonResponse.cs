// Stands in for Jarvis.Utils.JsonResponse: the Cydelia API's answer envelope { IsSuccess, Message, Data }.
using Newtonsoft.Json.Linq;

namespace Jarvis.Utils
{
    public class JsonResponse
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public object Data { get; set; }

        // Converte Data (um JToken ou um valor simples vindo do Newtonsoft) no tipo pedido.
        public T Deserialize<T>()
        {
            if (Data == null)
                return default(T);

            if (Data is T valor && !(Data is JToken))
                return valor;

            var token = Data as JToken ?? JToken.FromObject(Data);

            if (token.Type == JTokenType.Null)
                return default(T);

            return token.ToObject<T>();
        }
    }
}
