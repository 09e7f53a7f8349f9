using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

using quadetor.Models;

namespace quadetor.Services
{
    /// <summary>
    /// The server calls that several pages share: sign-in, the client's contracts, the current
    /// contract, the home message and the version check. Each request carries the token as-is in
    /// the Authorization header, as the view models send it.
    /// </summary>
    public class ApiServices
    {
        HttpClient NewClient(string token)
        {
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            if (token != null)
                client.DefaultRequestHeaders.Add("Authorization", token);
            return client;
        }

        async Task<string> GetBodyAsync(string query, string token)
        {
            using HttpClient client = NewClient(token);
            using HttpResponseMessage response = await client.GetAsync(Constants.BaseApiAddress + query);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }

        async Task<JArray> GetDataAsync(string query, string token)
        {
            return (JArray)JObject.Parse(await GetBodyAsync(query, token))["Data"];
        }

        /// <summary>
        /// On success the session is set in App and stored under the keys PresentPageMain reads
        /// (each with its trailing space) before returning true; a refused pair returns false.
        /// </summary>
        public async Task<bool> LoginAsync(string username, string password)
        {
            var body = new StringContent(JsonConvert.SerializeObject(new { USERNAME = username, PASSWORD = password }), Encoding.UTF8, "application/json");
            using HttpClient http = NewClient(null);
            using HttpResponseMessage response = await http.PostAsync(Constants.BaseApiAddress + "login", body);
            if (!response.IsSuccessStatusCode)
                return false;

            JToken client = JObject.Parse(await response.Content.ReadAsStringAsync())["Data"][0];
            App.IsLoggedIn = true;
            App.IdClient = client.Value<int>("ID_CLIENT");
            App.NomClient = client.Value<string>("NOM_CLIENT") ?? "";
            App.Adresse = client.Value<string>("ADRESSE") ?? "";
            App.TEL = client.Value<string>("TEL") ?? "";
            App.EMAIL = client.Value<string>("EMAIL") ?? "";
            App.Token = client.Value<string>("TOKEN") ?? "";

            Application.Current.Properties["IsLoggedIn"] = "true";
            Application.Current.Properties["Adresse "] = App.Adresse;
            Application.Current.Properties["TEL "] = App.TEL;
            Application.Current.Properties["EMAIL "] = App.EMAIL;
            Application.Current.Properties["IdClient "] = App.IdClient;
            Application.Current.Properties["NomClient "] = App.NomClient;
            Application.Current.Properties["Token "] = App.Token;
            await Application.Current.SavePropertiesAsync();
            return true;
        }

        public async Task<List<Contrats>> GetAllContratsAsync(int idClient)
        {
            return (await GetDataAsync("contrats?ID_CLIENT=" + idClient, App.Token)).ToObject<List<Contrats>>();
        }

        public Task<string> GetMsgView()
        {
            return GetBodyAsync("message", App.Token);
        }

        /// <summary>
        /// Tells the user when the server knows a newer version than the one given.
        /// </summary>
        public async Task GetVersion(string version)
        {
            string latest = (await GetDataAsync("version", App.Token))[0].Value<string>("VERSION");
            if (new Version(version) < new Version(latest))
                await UserDialogs.Instance.AlertAsync("Une nouvelle version (" + latest + ") de l'application est disponible. Veuillez la mettre à jour.", "Nouvelle version", "OK");
        }

        /// <summary>
        /// Makes the contract the current one: its fields go into App, with its consumption by year.
        /// </summary>
        public async Task GetContratsAsync(int idClient, int numContrat, string token)
        {
            Contrats contrat = (await GetDataAsync("contrats?ID_CLIENT=" + idClient + "&NUM_CONTRAT=" + numContrat, token))[0].ToObject<Contrats>();
            App.ContratActuel = contrat.NUM_CONTRAT;
            App.NUM_CONTRAT = contrat.NUM_CONTRAT;
            App.PAYEUR = contrat.PAYEUR;
            App.POSITION = contrat.POSITION;
            App.UTILISATEUR = contrat.UTILISATEUR;
            App.SOLDE = contrat.SOLDE;
            App.NOM = contrat.NOM;
            App.PROCHAINE_RELEVE = contrat.PROCHAINE_RELEVE;
            App.PS = contrat.PS;
            App.TARIF = contrat.TARIF;
            App.ADRESSE = contrat.ADRESSE;
            App.ADR_PHYSIQUE = contrat.ADR_PHYSIQUE;
            App.NUM_PL = contrat.NUM_PL;
            App.CODE_CPTEUR = contrat.CODE_CPTEUR;
            App.IMAGE = contrat.IMAGE;

            App.ConsosList = (await GetDataAsync("consos?NUM_CONTRAT=" + contrat.NUM_CONTRAT, token)).ToObject<ObservableCollection<Conso>>();
        }
    }
}
