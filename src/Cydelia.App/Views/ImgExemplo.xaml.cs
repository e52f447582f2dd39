/*
 * Page that shows an image from a URL string and pops itself off the navigation stack when its
 * button is clicked.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cydelia.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImgExemplo : ContentPage
    {
        public ImgExemplo(string url)
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the image control.
            image.Source = url;

        }

        private async void MaterialButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
