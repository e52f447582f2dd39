/*
 * Shows a fixed HTML document inside a WebView declared in the page's XAML, and returns to the
 * previous page when its button is clicked. The constructor loads the markup, and the click
 * handler pops this page from the navigation stack it was pushed onto.
 */
using System;
using Cydelia.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cydelia.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Contrato : ContentPage
    {
        public Contrato(TipoCliente cliente)
        {
            // Must run before webView is touched, because the XAML loader creates that field;
            // without it the next line would throw a NullReferenceException.
            InitializeComponent();
            // HtmlWebViewSource renders the given markup directly instead of loading a URL.
            webView.Source = new HtmlWebViewSource() { Html = @"<html><body>
  <h1>Xamarin.Forms</h1>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  <p>Welcome to WebView.</p>
  </body></html>"};
        }

        /// <summary>
        /// Event handlers must return void, so async void lets the handler await the pop animation.
        /// </summary>
        async void Button_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
