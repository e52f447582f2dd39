/*
 * Terms-of-use page whose button pops it off the navigation stack, so it must be opened with a
 * push.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cydelia.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TermoUso : ContentPage
    {
        public TermoUso()
        {
            InitializeComponent();
        }

        private async void MaterialButton_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PopAsync();
        }
    }
}
