using Xamarin.Forms;

namespace Cydelia.App.Droid
{
    // O início do app neste computador, no lugar da MainActivity: o App vai para o telefone em texto.
    public static class Program
    {
        /// <summary>
        /// Passing a factory rather than an instance lets Run decide when the App is built.
        /// </summary>
        public static void Main()
        {
            Phone.Run(() => new App());
        }
    }
}
