/*
 * Shows the current client's accounts from a remote service in a refreshable list and lets the
 * user act on each one. The list is reloaded by `Sincronizar` when the page appears, on
 * pull-to-refresh, and after a successful delete or payment confirmation. Each row action arrives
 * as a link label click whose `Object` holds that row's `ListarContaViewModel`; the handler opens
 * one of its URLs, pushes a page for it, or calls the service. `list.IsRefreshing` is the busy
 * indicator around network calls, and every request identifies the client by
 * `Settings.Cliente.Id`.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Jarvis.Connections.Http;
using Jarvis.Utils;
using Cydelia.App.Utils;
using Cydelia.Utils.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Jarvis.Components.Xamarin.Forms.Views.ScrollRepeaterView;

namespace Cydelia.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeusEmprestimos : ContentPage
    {
        public MeusEmprestimos()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs each time the page becomes visible, including when returning from a pushed page, so
        /// changes made there appear in the list.
        /// </summary>
        protected override async void OnAppearing()
        {
            await Sincronizar();
            base.OnAppearing();
        }

        /// <summary>
        /// Pull-to-refresh; `Sincronizar` sets `IsRefreshing` back to false on each of its paths,
        /// which ends the gesture's spinner.
        /// </summary>
        private async void List_Refreshing(object sender, EventArgs e)
        {
            await Sincronizar();
        }

        /// <summary>
        /// Replaces the list with the client's accounts. With `Cliente.Id` 42 the path becomes
        /// "conta/buscar_contas/?cliente_id=42". A null response is treated as no connection, while
        /// a non-success response shows the server's message. In both cases the previous
        /// `ItemsSource` is kept.
        /// </summary>
        async Task Sincronizar()
        {
            list.IsRefreshing = true;

            var response = await HttpAdapter.GetAsync<JsonResponse>("https://api.contas-service.example/", "conta/buscar_contas/" + $"?cliente_id={Settings.Cliente.Id}");

            if (response == null)
            {
                await DisplayAlert(null, "Não foi possível se conectar ao servidor. Por favor, tente novamente.", "OK");
            }
            else if (!response.IsSuccess)
            {
                await DisplayAlert(null, response.Message, "OK");
            }
            else
            {
                list.ItemsSource = response.Deserialize<List<ListarContaViewModel>>();
            }

            list.IsRefreshing = false;
        }

        async void MaterialButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new PagarOutraConta());
        }

        /// <summary>
        /// Does nothing unless the sender is a `LinkLabel` carrying a row model, and the same guard
        /// recurs in the handlers below. The account URL opens outside the app.
        /// </summary>
        private void LinkDescricao_ContentClicked(object sender, EventArgs e)
        {
            if (sender is Jarvis.Components.Xamarin.Forms.Views.LinkLabel linkLabel)
            {
                if (linkLabel.Object is ListarContaViewModel conta)
                {
                    Device.OpenUri(new Uri(conta.UrlConta));
                }
            }
        }

        /// <summary>
        /// Opens the payment receipt URL of the clicked row.
        /// </summary>
        private void LinkComprovante_ContentClicked(object sender, EventArgs e)
        {
            if (sender is Jarvis.Components.Xamarin.Forms.Views.LinkLabel linkLabel)
            {
                if (linkLabel.Object is ListarContaViewModel conta)
                {
                    Device.OpenUri(new Uri(conta.UrlComprovantePagamento));
                }
            }
        }

        /// <summary>
        /// Deletes the clicked account only after confirmation, then reloads the list so the
        /// removed row disappears.
        /// </summary>
        private async void LinkDeletar_ContentClicked(object sender, EventArgs e)
        {
            if (sender is Jarvis.Components.Xamarin.Forms.Views.LinkLabel linkLabel)
            {
                if (linkLabel.Object is ListarContaViewModel conta)
                {
                    // The two-button alert returns true for "SIM", the first button.
                    if (await DisplayAlert(null, "Deseja deletar esta conta? O procedimento não poderá ser revertido.", "SIM", "NÃO"))
                    {
                        list.IsRefreshing = true;

                        var jsonResponse = await HttpAdapter.GetAsync<JsonResponse>("https://api.contas-service.example/", "conta/deletar_conta/" + $"?conta_id={conta.Id}&cliente_id={Settings.Cliente.Id}");
                        if (jsonResponse == null)
                        {
                            await DisplayAlert(null, "Não foi possível se conectar ao servidor. Por favor, tente novamente.", "OK");
                        }
                        else if (!jsonResponse.IsSuccess)
                        {
                            await DisplayAlert(null, jsonResponse.Message, "OK");
                        }
                        else
                        {
                            // `Sincronizar` toggles `IsRefreshing` on its own. The reset after
                            // this branch matters for the two alert branches.
                            await Sincronizar();
                        }

                        list.IsRefreshing = false;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the document upload page for this row's account.
        /// </summary>
        private async void LinkEnviarDocumentos_ContentClicked(object sender, EventArgs e)
        {
            if (sender is Jarvis.Components.Xamarin.Forms.Views.LinkLabel linkLabel)
            {
                if (linkLabel.Object is ListarContaViewModel conta)
                {
                    await Navigation.PushAsync(new EnviarDocumentos(conta));
                }
            }
        }

        /// <summary>
        /// Opens the payment page for this row's account.
        /// </summary>
        private async void LinkRealizarPagamento_ContentClicked(object sender, EventArgs e)
        {
            if (sender is Jarvis.Components.Xamarin.Forms.Views.LinkLabel linkLabel)
            {
                if (linkLabel.Object is ListarContaViewModel conta)
                {
                    await Navigation.PushAsync(new RealizarPagamento(conta));
                }
            }
        }

        /// <summary>
        /// Opens the row's authentication URL outside the app, using the property as it is named.
        /// </summary>
        private void LinkAutenticarPagamento_ContentClicked(object sender, EventArgs e)
        {
            if (sender is Jarvis.Components.Xamarin.Forms.Views.LinkLabel linkLabel)
            {
                if (linkLabel.Object is ListarContaViewModel conta)
                {
                    Device.OpenUri(new Uri(conta.CieloAuthenticationUrl));
                }
            }
        }

        /// <summary>
        /// Confirms a payment by posting the client, account and card ids, with the card id taken
        /// from the row itself.
        /// </summary>
        private async void LinkConfirmarPagamento_ContentClicked(object sender, EventArgs e)
        {
            if (sender is Jarvis.Components.Xamarin.Forms.Views.LinkLabel linkLabel)
            {
                if (linkLabel.Object is ListarContaViewModel conta)
                {
                    list.IsRefreshing = true;

                    var model = new ConfirmarPagamentoViewModel()
                    {
                        ClienteId = Settings.Cliente.Id,
                        ContaId = conta.Id,
                        CartaoId = conta.CartaoId
                    };
                    var jsonResponse = await HttpAdapter.PostAsync<JsonResponse>("https://api.contas-service.example/", "conta/confirmar_pagamento/", model);
                    if (jsonResponse == null)
                    {
                        await DisplayAlert(null, "Não foi possível se conectar ao servidor. Por favor, tente novamente.", "OK");
                    }
                    else if (!jsonResponse.IsSuccess)
                    {
                        await DisplayAlert(null, jsonResponse.Message, "OK");
                    }
                    else
                    {
                        // On success the server's message is shown first and the list reloads only
                        // after the alert is dismissed, so the row's updated state appears
                        // afterwards.
                        await DisplayAlert(null, jsonResponse.Message, "OK");
                        await Sincronizar();
                    }

                    list.IsRefreshing = false;
                }
            }
        }
    }
}
