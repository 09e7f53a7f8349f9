/*
 * Lists the current client's contracts for the dashboard and exposes the client's name, address
 * and id, copied from App's static fields when the view model is created. Loading runs only when
 * LoadContratsCommand is executed. It calls the contracts endpoint with App.Token and App.IdClient
 * and copies each result into ContratsList.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Windows.Input;
using quadetor.Models;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http.Headers;
using System.Collections.ObjectModel;
using quadetor.Services;

namespace quadetor.ViewModels
{

    public class DashboardViewModel : BaseViewModel
    {
        /// <summary>
        /// These initializers run once per instance, so later changes to App.NomClient, App.Adresse
        /// or App.IdClient are not reflected here.
        /// </summary>
        public string NOM { get; set; }= App.NomClient;
        public string ADRESSE { get; set; }= App.Adresse;
        public string UTILISATEUR { get; set; }= App.IdClient.ToString();

        private readonly ApiServices _apiServices = new ApiServices();

        public ObservableCollection<Contrats> ContratsList { get; set; }
        public Command LoadContratsCommand { get; set; }

        public DashboardViewModel()
        {
            
            // The title is fixed at construction from App.NUM_CONTRAT.
            Title = "Contrat N°" + App.NUM_CONTRAT.ToString();
            LoadContratsCommand = new Command(async () => await ExecuteLoadItemsCommand());
            ContratsList = new ObservableCollection<Contrats>();
        }

        public ICommand OpenWebCommand { get; }


        async Task ExecuteLoadItemsCommand()
        {

            // Skips the request if a load is already running.
            if (IsBusy)
                return;

            IsBusy = true;
        

            try
            {


                ContratsList.Clear();
                using HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", App.Token);
                using HttpResponseMessage response = await client.GetAsync(Constants.BaseApiAddress + "contrats?ID_CLIENT=" + App.IdClient);
                // On a non-success status the list stays empty and no message is shown.
                if (response.IsSuccessStatusCode)
                {

                    string content = await response.Content.ReadAsStringAsync();
                    JObject json = JsonConvert.DeserializeObject<dynamic>(content);
                    List<Contrats> contrats = json["Data"].ToObject<List<Contrats>>();



                    ContratsList.Clear();


                        // Only a subset of fields is copied, and every entry gets the same remote
                        // search icon, whatever its POSITION.
                        foreach (var item in contrats)
                        {

                            
                                ContratsList.Add(new Contrats { UTILISATEUR = item.UTILISATEUR, NOM = item.NOM, NUM_CONTRAT = item.NUM_CONTRAT, NUM_PL = item.NUM_PL, ADRESSE = item.ADRESSE, CODE_CPTEUR = item.CODE_CPTEUR, SOLDE = item.SOLDE, IMAGE = "https://www.utility.example/iconweb/search.png" });
                           


                        }
                    

                }
              

            }
            catch (Exception ex)
            {
                // Any exception shows an alert and is passed to App.TrackError.
                Acr.UserDialogs.UserDialogs.Instance.Alert("Oups une erreur s'est produite. veuillez réessayer plus tard !");
                ((App)Application.Current).TrackError(ex);
            }
            finally
            {

                // Clearing IsBusy here lets the command run again even after an error.
                IsBusy = false;
            }
        }




    }
}
