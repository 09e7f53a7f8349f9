/*
 * Shows a list of Facture items bound to an ImpayesViewModel and, when one is selected, asks the
 * API to generate its PDF before opening it in the browser. OnAppearing first sends the user to
 * the Contrats page while App.NUM_CONTRAT is zero; otherwise it loads the list only if the list is
 * still empty. Errors during the download are shown as a toast and reported to App Center with
 * device and contract details.
 */
using quadetor.Models;
using quadetor.ViewModels;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Acr.UserDialogs;
using Xamarin.Forms.PlatformConfiguration;
using Newtonsoft.Json;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using quadetor.Services;
using System.Net.NetworkInformation;
using System.Net;
using Plugin.Connectivity;

namespace quadetor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImpayesPage : ContentPage
    {
        ImpayesViewModel viewModel;
        private MainPage RootPage => Xamarin.Forms.Application.Current.MainPage as MainPage;

        public ImpayesPage(ImpayesViewModel viewModel)
        {
            InitializeComponent();

            // The same instance is kept in the field so that OnAppearing can read FactPaieList and
            // run LoadFactPaieCommand on it.
            BindingContext = this.viewModel = viewModel;
        }

        public ImpayesPage()
        {
            InitializeComponent();

            BindingContext = viewModel = new ImpayesViewModel();
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            try
            {
                var recu = args.SelectedItem as Facture;
                bool fichier = false;

                using (UserDialogs.Instance.Loading("Téléchargement en cours...", null, null, true))
                {

                    // A null selection, which is raised when SelectedItem is reset to null below,
                    // returns here from inside the loading dialog, so clearing the selection does
                    // not start another request.
                    if (recu == null)
                        return;

                    using var client = new HttpClient();
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", App.Token);
                    // Only the success status of this request is kept and the response body is
                    // discarded; the PDF is then opened separately by a file name built from TRID.
                    fichier = (await client.GetAsync(Constants.BaseApiAddress + "facturespdf" + "?NUM_FACT=" + recu.TRID.ToString() + "&SOURCE=" + Uri.EscapeDataString("“{QuadeTor," + DeviceInfo.Name.ToString() + "," + DeviceInfo.Platform.ToString() + "," + DeviceInfo.VersionString.ToString() + "," + DeviceInfo.Manufacturer.ToString() + "," + DeviceInfo.Model.ToString() + @"}"))).IsSuccessStatusCode;
                }

                // The file is opened only when the request succeeded and NetworkCheck.IsInternet
                // also returns true; any other outcome shows a failure toast.
                if (fichier && NetworkCheck.IsInternet())
                    Device.OpenUri(new Uri("https://www.billing.example/tmp_files/" + recu.TRID.ToString() + ".pdf"));
                else
                    UserDialogs.Instance.Toast("Impossible d'imprimer ce document !");

                ((ListView)sender).SelectedItem = null;
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.Toast("Erreur de génération: " + ex.Message);

                // Each error report carries the device description and the current contract number
                // as properties.
                var properties = new Dictionary<string, string>
                           { 
                              { "Devise", DeviceInfo.Name.ToString() + "," + DeviceInfo.Platform.ToString() + "," + DeviceInfo.VersionString.ToString() + "," + DeviceInfo.Manufacturer.ToString() + "," + DeviceInfo.Model.ToString() },
                              { "Contrat", App.NUM_CONTRAT.ToString() },
                           };
                Crashes.TrackError(ex, properties);
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // A zero contract number sends the user to the Contrats menu entry and skips loading
            // entirely.
            if (App.NUM_CONTRAT == 0)
            {
                await RootPage.NavigateFromMenu((int)MenuItemType.Contrats);
                return;
            }

            // Loading only when the list is empty keeps the items already fetched, so returning to
            // the page does not fetch them again.
            if (viewModel.FactPaieList.Count == 0)
                viewModel.LoadFactPaieCommand.Execute(null);
        }
    }

}
