// Stands in for Jarvis.Components.Xamarin.Forms: LoadingPage, a page with a body and a loading overlay,
// which calls OnLoad once, the first time it appears.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Jarvis.Components.Xamarin.Forms.Pages
{
    public class LoadingPage : ContentPage
    {
        bool carregado;
        bool carregando;

        public View LoadingBodyContent
        {
            get => Content;
            set => Content = value;
        }

        public Color LoadingColor { get; set; }

        public string LoadingText { get; set; }

        public Task ShowLoading()
        {
            carregando = true;
            return Task.CompletedTask;
        }

        public Task HideLoading()
        {
            carregando = false;
            return Task.CompletedTask;
        }

        protected virtual void OnLoad()
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (!carregado)
            {
                carregado = true;
                OnLoad();
            }
        }

        protected override string Show()
        {
            if (!carregando)
                return null;
            return string.IsNullOrEmpty(LoadingText) ? "[ carregando... ]" : "[ carregando... " + LoadingText + " ]";
        }
    }
}
