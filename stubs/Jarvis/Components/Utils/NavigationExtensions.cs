// Stands in for Jarvis.Components.Xamarin.Forms: the navigation helper the pages call (PopAllTo).
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Jarvis.Components.Xamarin.Forms.Utils
{
    public static class NavigationExtensions
    {
        // Opens the page and leaves it as the only one in the navigation stack.
        public static async Task PopAllTo(this INavigation navigation, Page page)
        {
            await navigation.PushAsync(page);
            foreach (var outra in navigation.NavigationStack.Where(p => p != page).ToList())
                navigation.RemovePage(outra);
        }
    }
}
