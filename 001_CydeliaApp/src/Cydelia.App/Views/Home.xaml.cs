using Plugin.LatestVersion;
using Cydelia.App.Model;
using Cydelia.Utils.Devices;
using Cydelia.Utils.Services;
using Cydelia.Utils.Services.Exceptions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cydelia.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Home : TabbedPage
    {
        public Home()
        {
            InitializeComponent();
        }
    }
}
