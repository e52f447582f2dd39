/*
 * Shows an introductory carousel whose tap handlers step forward to fixed pages; closing it marks
 * the introduction as shown in Settings and navigates to a new Login page.
 */
using System;
using Jarvis.Components.Xamarin.Forms.Utils;
using Xamarin.Forms.Xaml;
using Cydelia.App.Utils;


namespace Cydelia.App.Views
{
    [XamlCompilation ( XamlCompilationOptions.Compile )]
    public partial class Apresentacao : Xamarin.Forms.CarouselPage
    {
        public Apresentacao()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Indexes are fixed, so the XAML must define at least four child pages or Children[3]
        /// throws.
        /// </summary>
        private void Proximo1_Tapped(object sender, EventArgs e)
        {
            this.CurrentPage = this.Children[1];
        }
        private void Proximo2_Tapped(object sender, EventArgs e)
        {
            this.CurrentPage = this.Children[2];
        }
        private void Proximo3_Tapped(object sender, EventArgs e)
        {
            this.CurrentPage = this.Children[3];
        }

        private async void Fechar_Tapped(object sender, EventArgs e)
        {
            Settings.ApresentacaoExibida = true;
            await this.Navigation.PopAllTo(new Login());
        }
    }
}
