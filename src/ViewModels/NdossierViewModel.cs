/*
 * Looks up a connection request by the file number bound to NUM_DOSSIER and fills the result
 * properties the page binds to. The search checks the network, then IsBusy, then GETs the dossier
 * endpoint with no Authorization header. It copies the first row's fields and only then shows the
 * result block. An empty result or any failure leaves the block hidden and alerts the user.
 * Failures are also reported to App Center with device details and the current contract.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

using quadetor.Models;

namespace quadetor.ViewModels
{
    /// <summary>
    /// Tracking of a new-connection request by its file number: the client, the address, the nearest
    /// support, the status and the message to the client.
    /// </summary>
    public class NdossierViewModel : BaseViewModel
    {
        IUserDialogs instance = UserDialogs.Instance;

        /// <summary>
        /// Bound from the page and appended to the query string as it stands.
        /// </summary>
        public string NUM_DOSSIER { get; set; }
        public string NOM_CLIENT { get; set; }
        public string ADRESSE { get; set; }
        public string SUPPORT_PROCHE { get; set; }
        public string LblStatut { get; set; }
        public string MsgClient { get; set; }

        /// <summary>
        /// Kept as a string "true"/"false", as LoginViewModel's.
        /// </summary>
        public string IsNotConnected { get; set; }

        /// <summary>
        /// Hidden at the start of each search and shown only after a dossier's fields are filled.
        /// </summary>
        bool _ResultatEstimation_IsVisible;
        public bool ResultatEstimation_IsVisible { get { return _ResultatEstimation_IsVisible; } set { _ResultatEstimation_IsVisible = value; OnPropertyChanged("ResultatEstimation_IsVisible"); } }

        public ICommand LancerLaRechercheCommand { get; set; }

        public NdossierViewModel()
        {
            IsNotConnected = "true";
            OnPropertyChanged("IsNotConnected");
            // Command runs the async lambda without awaiting it, so every exception is caught
            // inside LancerLaRecherche.
            LancerLaRechercheCommand = new Command(async () => await LancerLaRecherche());
        }

        async Task LancerLaRecherche()
        {
            // Checked before IsBusy, so a tap without network alerts even while a search is
            // running.
            if (!NetworkCheck.IsInternet())
            {
                await instance.AlertAsync("Vérifiez votre connexion Internet et réessayer ", "Absence de connexion internet", "ESSAYER DE NOUVEAU");
                return;
            }
            // A second tap while a request is pending does nothing.
            if (IsBusy)
                return;

            IsBusy = true;
            // Hides the previous result so that stale fields are not shown beside a new search's
            // alerts.
            ResultatEstimation_IsVisible = false;
            try
            {
                using HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                using HttpResponseMessage response = await client.GetAsync(Constants.BaseApiAddress + "dossier?NUM_DOSSIER=" + NUM_DOSSIER);
                response.EnsureSuccessStatusCode();

                JObject o = JsonConvert.DeserializeObject<dynamic>(await response.Content.ReadAsStringAsync());
                JArray dossiers = (JArray)o["Data"];
                // When nothing matches, the method alerts and returns; finally still clears
                // IsBusy, and the result stays hidden.
                if (dossiers.Count == 0)
                {
                    instance.Alert("Aucune demande ne porte le N° de dossier " + NUM_DOSSIER, "Dossier introuvable", "OK");
                    return;
                }

                JToken dossier = dossiers[0];
                NOM_CLIENT = dossier.Value<string>("NOM_CLIENT");
                OnPropertyChanged("NOM_CLIENT");
                ADRESSE = dossier.Value<string>("ADRESSE");
                OnPropertyChanged("ADRESSE");
                SUPPORT_PROCHE = dossier.Value<string>("SUPPORT_PROCHE");
                OnPropertyChanged("SUPPORT_PROCHE");
                LblStatut = dossier.Value<string>("STATUT");
                OnPropertyChanged("LblStatut");
                MsgClient = dossier.Value<string>("MESSAGE");
                OnPropertyChanged("MsgClient");
                ResultatEstimation_IsVisible = true;
            }
            catch (Exception ex)
            {
                // Any failure lands here, including a non-success status thrown by
                // EnsureSuccessStatusCode.
                instance.Alert("Un problème est survenue", "Suivi de dossier impossible: ", null);
                // Devise joins name, platform, OS version, manufacturer and model with commas;
                // Contrat is App.NUM_CONTRAT, which this search does not set.
                var properties = new Dictionary<string, string> { { "Devise", DeviceInfo.Name.ToString() + "," + DeviceInfo.Platform.ToString() + "," + DeviceInfo.VersionString.ToString() + "," + DeviceInfo.Manufacturer.ToString() + "," + DeviceInfo.Model.ToString() }, { "Contrat", App.NUM_CONTRAT.ToString() } };
                Crashes.TrackError(ex, properties);
            }
            finally
            {
                // Runs after the early return too, so the command works again afterwards.
                IsBusy = false;
            }
        }
    }
}
