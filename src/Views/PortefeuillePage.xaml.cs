/*
 * Shows a list bound to ImpayesViewModel and turns a tapped invoice into a PDF opened outside the
 * app. Selecting an item first sends an authorized GET carrying the item's TRID and a device
 * description. If that succeeds and the device is online, a PDF URL built from the same TRID is
 * opened; otherwise a toast is shown. Exceptions are toasted and sent to App Center with device
 * and contract properties. A separate path starts a CrossDownloadManager download, polls its
 * status on a background task, and alerts on completion; AbortDownloading cancels that same file.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using quadetor.ViewModels;
using quadetor.Models;
using Acr.UserDialogs;
using System;
using System.Net.Http;
using System.Net;
using System.Net.Http.Headers;
using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using Xamarin.Essentials;
using Microsoft.AppCenter.Crashes;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace quadetor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PortefeuillePage : ContentPage
    {
        /// <summary>
        /// OnAppearing reads FactPaieList from this same instance, so it must match the
        /// BindingContext.
        /// </summary>
        ImpayesViewModel viewModel;
        /// <summary>
        /// Set true before each poll loop and overwritten from the background task in DownloadFile.
        /// </summary>
        private bool isDownloading = true;
        /// <summary>
        /// Null until DownloadFile runs; it holds the last started download, which AbortDownloading
        /// targets.
        /// </summary>
        public IDownloadFile File;

     
        public PortefeuillePage(ImpayesViewModel viewModel)
        {
            InitializeComponent();

            BindingContext = this.viewModel = viewModel;

            CrossDownloadManager.Current.CollectionChanged += (sender, e) =>
            {
            };
        }

        public PortefeuillePage()
        {
            InitializeComponent();

            // Without an injected view model, the page builds its own and binds to it.
            BindingContext = viewModel = new ImpayesViewModel();
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            try
            {
                // Resetting SelectedItem to null at the end raises this handler again with no
                // item; this check ends that second call.
                if (!(args.SelectedItem is Facture))
                {
                    return;
                }

                var fact = args.SelectedItem as Facture;
                var fichier = false;

                // The loading dialog is disposed when this block ends, so it covers only the HTTP
                // check and not the opening step.
                using (UserDialogs.Instance.Loading("Téléchargement en cours...", null, null, true, null))
                {
                    if (fact == null)
                        return;

                    using var client = new HttpClient();
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));
                    // The token is sent as the whole Authorization value, with no scheme prefix
                    // added here.
                    client.DefaultRequestHeaders.Add("Authorization", App.Token);

                    // SOURCE carries the app name and device details, comma-separated inside
                    // braces, URL-encoded as one value.
                    var FileUrl = Constants.BaseApiAddress + "facturespdf?"
                                           + "NUM_FACT=" + fact.TRID.ToString()
                                           + "&SOURCE=" + Uri.EscapeDataString("“{QuadeTor,"
                                           + Xamarin.Essentials.DeviceInfo.Name.ToString() + ","
                                            + Xamarin.Essentials.DeviceInfo.Platform.ToString() + ","
                                            + Xamarin.Essentials.DeviceInfo.VersionString.ToString() + ","
                                            + Xamarin.Essentials.DeviceInfo.Manufacturer.ToString() + ","
                                            + Xamarin.Essentials.DeviceInfo.Model.ToString() + "}");


                    // Only the status code is used; the body is never read, and fichier stays
                    // false if the call throws.
                    fichier = (await client.GetAsync(FileUrl)).IsSuccessStatusCode;
                }
                if (fichier == true && NetworkCheck.IsInternet())
                {
                    // The PDF is opened through the system from a separate URL named by the TRID,
                    // so TRID 1234 ends in "1234.pdf".
                    Device.OpenUri(new Uri("https://www.portal.example/tmp_files/" + fact.TRID.ToString() + ".pdf"));
                }
                else
                {
                    UserDialogs.Instance.Toast("Impossible d'imprimer ce document !");
                }

                ((ListView)sender).SelectedItem = null;
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.Toast(ex.Message);
                // The device summary and contract number are attached so the reported error shows
                // which device and contract hit it.
                Dictionary<string, string> deviceProperties = new Dictionary<string, string>
                            {
                                { "Devise", DeviceInfo.Name.ToString() + ","
                                            + DeviceInfo.Platform.ToString() + ","
                                            + DeviceInfo.VersionString.ToString() + ","
                                            + DeviceInfo.Manufacturer.ToString() + ","
                                            + DeviceInfo.Model.ToString() },


                                { "Contrat", App.NUM_CONTRAT.ToString() }
                            };

                Crashes.TrackError(ex, deviceProperties);
            }

            ((ListView)sender).SelectedItem = null;
        }

        public async void DownloadFile(string FileName)
        {
            // Yielding first lets the caller continue before any download work starts.
            await Task.Yield();
            isDownloading = true;
            // Polling runs off the UI thread so the page stays responsive while the status is
            // checked.
            await Task.Run(() =>
            {
                var manager = CrossDownloadManager.Current;

                File = manager.CreateDownloadFile(FileName);

                manager.Start(File, true);
                while (isDownloading)
                {
                    // Keeps re-reading the status until IsDownloading reports a non-active state.
                    isDownloading = IsDownloading(File);
                }
            });
            // The loop ends once the download has left INITIALIZED, PENDING or RUNNING; only a
            // completed file is reported.
            if (File.Status == DownloadFileStatus.COMPLETED)
            {
                await DisplayAlert("Status", "Arquivo baixado", "OK");
            }
        }
        public void AbortDownloading()
        {
            var manager = CrossDownloadManager.Current;
            // Cancels the file stored by the most recent DownloadFile call.
            manager.Abort(File);
        }
        /// <summary>
        /// Active states are INITIALIZED, PENDING and RUNNING; a null file counts as not
        /// downloading.
        /// </summary>
        public bool IsDownloading(IDownloadFile File)
        {
            if (File == null)
                return false;

            switch (File.Status)
            {
                case DownloadFileStatus.INITIALIZED:
                case DownloadFileStatus.PENDING:
                case DownloadFileStatus.RUNNING:
                    return true;

                case DownloadFileStatus.PAUSED:
                case DownloadFileStatus.COMPLETED:
                case DownloadFileStatus.CANCELED:
                case DownloadFileStatus.FAILED:
                    return false;
                default:
                    // A status outside the listed values throws instead of guessing active or
                    // inactive.
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Loading only when the list is empty keeps a return to the page from fetching again.
            if (viewModel.FactPaieList.Count == 0)
                viewModel.LoadFactPaieCommand.Execute(null);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
