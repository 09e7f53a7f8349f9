/*
 * Loads the signed-in client's contracts from the REST API and decides where the user goes next.
 * The constructor builds the load command and runs it at once. ExecuteLoadItemsCommand reads the
 * client id and token from Application.Current.Properties, checks the app version, then fetches
 * the contracts. Exactly one contract is loaded through ApiServices and the main page is shown.
 * Several contracts fill ContratsList so the user can pick one. None clears the stored session.
 * Failures set NotDataPage and NotDataPageMsg for the view and are reported to App Center.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using quadetor.Models;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;
using quadetor.Services;
using Acr.UserDialogs;

namespace quadetor.ViewModels
{
    public class ContratsViewModel : BaseViewModel
    {
        /// <summary>
        /// API helper used for the version check, for loading a single contract and for fetching
        /// the message HTML.
        /// </summary>
        private readonly ApiServices _apiServices = new ApiServices();
        /// <summary>
        /// Dialog service used to show the no-contract alert and wait for the user to dismiss it.
        /// </summary>
        private IUserDialogs instance = UserDialogs.Instance;
        public ObservableCollection<Contrats> ContratsList { get; set; }
        public Command LoadContratsCommand { get; set; }
        /// <summary>
        /// String flag set to "true" or "false", turned on whenever a load ends without a usable
        /// list; NotDataPageMsg holds the text shown with it.
        /// </summary>
        public string NotDataPage { get; set; }
        public string NotDataPageMsg { get; set; }
        public ContratsViewModel()
        {
            Title = "Mes contrats";
            LoadContratsCommand = new Command(async () => await ExecuteLoadItemsCommand());
            ContratsList = new ObservableCollection<Contrats>();
            NotDataPage = "false";
            NotDataPageMsg = "";
            OnPropertyChanged("NotDataPage");
            OnPropertyChanged("NotDataPageMsg");
            // Starts the first load as soon as the view model exists; the async lambda hands
            // control back before the request finishes.
            LoadContratsCommand.Execute(null);

        }


        async Task ExecuteLoadItemsCommand()
        {
           
            // A second Execute while a load is running returns at once; the finally block clears
            // the flag on every path.
            if (IsBusy)
                return;
            
            IsBusy = true;
            // The error state is reset at the start of each attempt so a message from an earlier
            // failure does not linger.
            NotDataPage = "false";
            NotDataPageMsg = "";
            OnPropertyChanged("NotDataPage");
            OnPropertyChanged("NotDataPageMsg");


            try
            {
                // Without a connection nothing is requested, and the else branch shows the
                // connectivity message instead.
                if (NetworkCheck.IsInternet())
                {
                   
                    await _apiServices.GetVersion(Xamarin.Essentials.AppInfo.VersionString);//Je vérifie la version de l'application
                    // Both keys are read exactly as written, trailing space included; a missing
                    // key throws KeyNotFoundException and a non-numeric id throws FormatException,
                    // and both end in the catch block.
                    int Idclient = Convert.ToInt32(Application.Current.Properties["IdClient "].ToString());
                    string Token = Application.Current.Properties["Token "].ToString();
                    ContratsList.Clear();
                    using HttpClient client = new HttpClient();
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    // The stored token is sent verbatim as the Authorization header value, with no
                    // scheme prefix added here.
                    client.DefaultRequestHeaders.Add("Authorization", Token);
                    using HttpResponseMessage response = await client.GetAsync(Constants.BaseApiAddress + "contrats?ID_CLIENT=" + Idclient);
                    if (response.IsSuccessStatusCode)
                    {

                        string content = await response.Content.ReadAsStringAsync();
                            // The dynamic result is assigned to JObject, so the body must be a
                            // JSON object; if it has no Data member, calling ToObject on the null
                            // token throws and the catch handles it.
                            JObject json = JsonConvert.DeserializeObject<dynamic>(content);
                            List<Contrats> contrats = json["Data"].ToObject<List<Contrats>>();
                        
                        

                        ContratsList.Clear();

                        // Branches on the count: exactly one contract skips the picker and opens
                        // directly, more than one fills the list, and zero ends the stored
                        // session.
                        if (contrats.Count == 1)
                        {
                            // Connectivity is checked again because the following calls go over
                            // the network a second time.
                            if (NetworkCheck.IsInternet())
                            {
                                Contrats o = contrats[0];
                                // Loads the only contract by its NUM_CONTRAT, then stores the
                                // message HTML in App.MsgHtml before the main page is presented.
                                await _apiServices.GetContratsAsync(Idclient, o.NUM_CONTRAT, Token);
                                App.MsgHtml = await _apiServices.GetMsgView();
                                ((App)Application.Current).PresentPageMain();// Je me presente a la page accueil  
                            }
                            else {
                                NotDataPage = "true";
                                IsBusy = false;
                                NotDataPageMsg = "Vérifiez votre connexion Internet et réessayer";
                                OnPropertyChanged("NotDataPage");
                                OnPropertyChanged("NotDataPageMsg");
                            }
                        }
                        else if (contrats.Count > 1)
                        {
                            
                            foreach (var item in contrats)
                            {

                                // Copies each contract into a new Contrats. POSITION 12 gets
                                // search.png on #FFF, and any other position gets excla.png on
                                // #e6e6e6; for example, positions 12 and 3 give one of each.
                                if (item.POSITION == 12)
                                    ContratsList.Add(new Contrats { UTILISATEUR = item.UTILISATEUR, POSITION = item.POSITION, NOM = item.NOM, NUM_CONTRAT = item.NUM_CONTRAT, NUM_PL = item.NUM_PL, ADRESSE = item.ADRESSE, CODE_CPTEUR = item.CODE_CPTEUR, SOLDE = item.SOLDE, PS = item.PS, TARIF = item.TARIF, LIB_LONG = item.LIB_LONG, IMAGE = "search.png", COULEUR = "#FFF" });
                                else
                                    ContratsList.Add(new Contrats { UTILISATEUR = item.UTILISATEUR, POSITION = item.POSITION, NOM = item.NOM, NUM_CONTRAT = item.NUM_CONTRAT, NUM_PL = item.NUM_PL, ADRESSE = item.ADRESSE, CODE_CPTEUR = item.CODE_CPTEUR, SOLDE = item.SOLDE, PS = item.PS, TARIF = item.TARIF, LIB_LONG = item.LIB_LONG, IMAGE = "excla.png", COULEUR = "#e6e6e6" });
                            }


                        }
                        else
                        {
                            // No contracts: show the message and an alert, then wipe the in-memory
                            // and stored session and return to the main page.
                            NotDataPage = "true";
                            NotDataPageMsg = "Un problème est survenu lors de recherche de contrats ou votre session a expiré.";
                            OnPropertyChanged("NotDataPage");
                            OnPropertyChanged("NotDataPageMsg");
                            // Awaited, so the session is cleared only after the user dismisses the
                            // alert.
                            await instance.AlertAsync("Nous n'avons trouvé aucun contrat pour le N°CLIENT: " + Idclient, "Aucun contrat trouvé", "RÉESSAYEZ !");


                            await ExecuteLoadItemsCommand();
                            App.IsLoggedIn = false;
                            App.Adresse = null;
                            App.IdClient = 0;
                            App.NomClient = null;
                            App.Token = null;

                            // Stored keys are overwritten in place, not removed, and
                            // SavePropertiesAsync persists them before navigation.
                            Application.Current.Properties["IsLoggedIn"] = "false";
                            Application.Current.Properties["Adresse "] = null;
                            Application.Current.Properties["TEL "] = null;
                            Application.Current.Properties["EMAIL "] = null;
                            Application.Current.Properties["IdClient "] = 0;
                            Application.Current.Properties["NomClient "] = null;
                            Application.Current.Properties["Token "] = null;
                            await Application.Current.SavePropertiesAsync();
                            ((App)Application.Current).PresentPageMain();

                        }





                    }
                    else
                    {
        

                        // A non-success HTTP status leaves the list empty and shows the generic
                        // error message.
                        NotDataPage = "true";
                        IsBusy = false;
                        NotDataPageMsg = "Oups une erreur s'est produite. veuillez réessayer plus tard !";
                        OnPropertyChanged("NotDataPage");
                        OnPropertyChanged("NotDataPageMsg");
                    }

                }
                else
                {
                    NotDataPage = "true";
                    IsBusy = false;
                    NotDataPageMsg = "Vérifiez votre connexion Internet et réessayer !";
                    OnPropertyChanged("NotDataPage");
                    OnPropertyChanged("NotDataPageMsg");
                }
            }
            catch (Exception ex)
            {
                
                NotDataPage = "true";
                IsBusy = false;
                NotDataPageMsg = "Oups une erreur s'est produite. veuillez réessayer plus tard !";
                OnPropertyChanged("NotDataPage");
                OnPropertyChanged("NotDataPageMsg");

                // The error is sent with one comma-joined device description and the current
                // App.NUM_CONTRAT as context.
                var properties = new Dictionary<string, string> {
                            { "Devise", Xamarin.Essentials.DeviceInfo.Name.ToString()+","+Xamarin.Essentials.DeviceInfo.Platform.ToString()+","+Xamarin.Essentials.DeviceInfo.VersionString.ToString() + ","+ Xamarin.Essentials.DeviceInfo.Manufacturer.ToString()+","+ Xamarin.Essentials.DeviceInfo.Model.ToString() },
                            { "Contrat",App.NUM_CONTRAT.ToString()}
                            };
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, properties);

            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
