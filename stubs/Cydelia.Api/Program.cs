// Stands in for the Cydelia API's start: `dotnet run --project stubs/Cydelia.Api -- --urls http://127.0.0.1:5080`.
using System;

namespace Cydelia.Api
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var app = Servidor.Criar(args);

            app.Lifetime.ApplicationStarted.Register(() => Console.Error.WriteLine("Servidor Cydelia em " + string.Join(", ", app.Urls)));

            app.Run();
        }
    }
}
