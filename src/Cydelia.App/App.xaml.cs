/*
 * Builds the first screen: a NavigationPage rooted at Login when Settings.ApresentacaoExibida is
 * true, or at Apresentacao otherwise, so later pages can be pushed.
 */
using Cydelia.App.Utils;
using Cydelia.App.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cydelia.App
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            if (Settings.ApresentacaoExibida)
                MainPage = new NavigationPage(new Login());
            else
                MainPage = new NavigationPage(new Apresentacao());
        }
    }
}
