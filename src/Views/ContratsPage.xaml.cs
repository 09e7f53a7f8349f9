/*
 * Shows a list of contracts bound to a view model, which loads the list the first time the page
 * appears with nothing in it. Tapping a contract while online reads the client id and token from
 * application properties, calls the API for that contract, then switches the app to its main page.
 * The page's IsBusy flag blocks overlapping taps. Failures go to crash tracking with device
 * details, and the user gets an alert.
 */
namespace quadetor.Views {
    using System;
    using System.Collections.Generic;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContratsPage : ContentPage {
        
        /// <summary>
        /// Shared dialog service used for both the offline alert and the error alert.
        /// </summary>
        private Acr.UserDialogs.IUserDialogs instance = Acr.UserDialogs.UserDialogs.Instance;
        
        private quadetor.ViewModels.ContratsViewModel viewModel;
        
        private readonly quadetor.Services.ApiServices _apiServices = new quadetor.Services.ApiServices();
        
        public ContratsPage() {
            this.InitializeComponent();
            // The same instance serves as the binding source and is kept for the count check in
            // OnAppearing.
            this.BindingContext = this.viewModel = new quadetor.ViewModels.ContratsViewModel();
        }
        
        private async void OnItemSelected(object sender, SelectedItemChangedEventArgs args) {
            // A null here covers deselection, including the reset at the end of this method, so
            // that reset does not start a second request.
            var item = args.SelectedItem as quadetor.Models.Contrats;
            if (item == null) {
                return;
            }
            
            // Ignores taps while an earlier request is still awaiting the API.
            if (IsBusy) {
                return;
            }
            IsBusy = true;
            
            try {
                if (quadetor.Models.NetworkCheck.IsInternet())
                {
                    // A missing key or non-numeric text throws here and lands in the catch below.
                    int CLIENT_ID = Convert.ToInt32(Application.Current.Properties["IdClient "].ToString());
                    string USER_TOKEN = Application.Current.Properties["Token "].ToString();
                    await _apiServices.GetContratsAsync(CLIENT_ID, item.NUM_CONTRAT, USER_TOKEN);
            
                    (Application.Current as App).PresentPageMain();
                }
                else
                {
                    // Cleared before the alert so the page is not busy while the user reads it;
                    // finally clears it again.
                    IsBusy = false;
                    await instance.AlertAsync("Vérifiez votre connexion Internet et réessayer ", "Absence de connexion internet", "ESSAYER DE NOUVEAU");
                }
            }
            catch (Exception ex) {
                Dictionary<string, string> attributionsError = new Dictionary<string, string>() {
                    {
                        "Devise",
                        string.Concat(Xamarin.Essentials.DeviceInfo.Name,
                        ",", Xamarin.Essentials.DeviceInfo.Platform,
                        ",", Xamarin.Essentials.DeviceInfo.VersionString,
                        ",", Xamarin.Essentials.DeviceInfo.Manufacturer,
                        ",", Xamarin.Essentials.DeviceInfo.Model)
                    },
                    {
                        "Contrat",
                        App.NUM_CONTRAT.ToString()
                    }
                };

                // Errors are reported to crash tracking with device details and the current
                // contract, and the user is told.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, attributionsError);
                await instance.AlertAsync("Oups une erreur s'est produite. veuillez réessayer plus tard !");
            }
            finally {
                
                IsBusy = false;
            }
            // Runs after finally on every path past the guards, so the same row can be tapped
            // again.
            ContratsListView.SelectedItem = null;
        }
        
        protected override void OnAppearing() {
            base.OnAppearing();
            
            // Returning to a page whose list is already filled does not reload it.
            if (viewModel.ContratsList.Count == 0) {
                viewModel.LoadContratsCommand.Execute(null);
            }
        }
        
        protected override void OnDisappearing() {
            base.OnDisappearing();
        }
    }
}
