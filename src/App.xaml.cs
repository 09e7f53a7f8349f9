/*
 * Keeps the signed-in customer's session in static properties that any page can read, and decides
 * at startup whether to show the main page or the login page. The constructor registers the mock
 * or the remote data store, then PresentPageMain restores part of the session from
 * Application.Current.Properties. The two database controllers are created on first use and then
 * reused. TrackError sends exceptions to App Center together with device details and the current
 * contract number. Constants gives the API base address, which an environment variable can
 * override.
 */
using quadetor.Data;
using quadetor.Models;
using quadetor.Services;
using quadetor.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace quadetor
{
    public partial class App : Application
    {
        public static string AzureBackendUrl = "http://localhost:5000";
        /// <summary>
        /// Read once, in the constructor, so changing it after startup does not change which store
        /// is registered.
        /// </summary>
        public static bool UseMockDataStore = false;

        private readonly ApiServices _apiServices = new ApiServices(); 


        /// <summary>
        /// Static and shared by every page; PresentPageMain restores only IsLoggedIn, Adresse, TEL,
        /// EMAIL, IdClient, NomClient and Token, and the rest keep their defaults until set
        /// elsewhere.
        /// </summary>
        public static bool IsLoggedIn { get; set; }
        public static int IdClient { get; set; }
        public static string NomClient { get; set; }
        public static string Adresse { get; set; }
        public static long ContratActuel { get; set; }
        public static int NUM_CONTRAT { get; set; }
        public static int PAYEUR { get; set; }
        public static int POSITION { get; set; }
        public static int UTILISATEUR { get; set; }
        public static long SOLDE { get; set; }
        public static string NOM { get; set; }
        public static string PROCHAINE_RELEVE { get; set; }
        public static int PS { get; set; }
        public static string TARIF { get; set; }
        public static string ADRESSE { get; set; }
        public static string ADR_PHYSIQUE { get; set; }
        public static string NUM_PL { get; set; }
        public static string CODE_CPTEUR { get; set; }
        public static string IMAGE { get; set; }

        public static string IndexA { get; set; }
        public static string EMAIL { get; set; }
        public static string TEL { get; set; }

       

        public static string MsgHtml { get; set; }
        public static ObservableCollection<Conso> ConsosList { get; set; }



        public static string Token { get; set; }

        /// <summary>
        /// Backing fields for the lazily created LoginDatabase and TokenDatabase.
        /// </summary>
        private static quadetor.Data.LoginDbController loginDatabase;
        private static quadetor.Data.TokenDbController tokenDatabase;


       
        public App()
        {
            InitializeComponent();
            // The store is registered before PresentPageMain runs, so it is in place before any
            // page is constructed.
            if (UseMockDataStore)
                DependencyService.Register<MockDataStore>();
            else
                DependencyService.Register<AzureDataStore>();

            PresentPageMain();


        }


       


        public void PresentPageMain()
        {
            // Only the exact string "true" restores the session; a missing key or any other value
            // falls through to LoginPage. Only IsLoggedIn is checked with ContainsKey, so the keys
            // read below must exist once it is "true".
            if (Application.Current.Properties.ContainsKey("IsLoggedIn"))
                if (Application.Current.Properties["IsLoggedIn"].ToString() == "true")
                {
                    IsLoggedIn = Convert.ToBoolean(Application.Current.Properties["IsLoggedIn"].ToString());

                    Adresse = Application.Current.Properties["Adresse "].ToString();
                    TEL = Application.Current.Properties["TEL "].ToString();
                    EMAIL = Application.Current.Properties["EMAIL "].ToString();
                    // A stored value that is not numeric makes Convert.ToInt32 throw a
                    // FormatException.
                    IdClient = Convert.ToInt32(Application.Current.Properties["IdClient "].ToString());
                    NomClient = Application.Current.Properties["NomClient "].ToString();
                    Token = Application.Current.Properties["Token "].ToString();


                    MainPage = new MainPage();
                    // Returning here keeps the LoginPage assignment below from replacing MainPage.
                    return;
                }

            MainPage = new LoginPage();

        }

        protected override void OnStart()
        {
            // Crashes has to be started here for the reports made by TrackError to be sent.
            AppCenter.Start("ios={ios-app-secret};" +
                "android={android-app-secret}",
                typeof(Analytics), typeof(Crashes));
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        
        public static quadetor.Data.LoginDbController LoginDatabase
        {
            get
            {
                // Created on the first access and reused on every later one.
                if (loginDatabase == null)
                {
                    loginDatabase = new quadetor.Data.LoginDbController();
                }
                return loginDatabase;
            }
        }

        public static quadetor.Data.TokenDbController TokenDatabase
        {
            get
            {
                if (tokenDatabase == null)
                {
                    tokenDatabase = new quadetor.Data.TokenDbController();
                }
                return tokenDatabase;
            }
        }

        public void TrackError(Exception ex)
        {
            // Device name, platform, version, manufacturer and model are joined with commas into
            // one value; Contrat is 0 if NUM_CONTRAT was never set.
            Crashes.TrackError(ex, new Dictionary<string, string> {
            { "Devise", DeviceInfo.Name.ToString()+ "," + DeviceInfo.Platform.ToString() + "," +DeviceInfo.VersionString.ToString()+ "," + DeviceInfo.Manufacturer.ToString()+ "," + DeviceInfo.Model.ToString()},
            { "Contrat", NUM_CONTRAT.ToString() }});
        }


    }



    public class Constants
    {

        /// <summary>
        /// Only a null variable falls back to the default, since ?? ignores empty strings, so an
        /// empty value is used as it is.
        /// </summary>
        public static string BaseApiAddress { get { return Environment.GetEnvironmentVariable("QUADETOR_API") ?? "https://www.utility-portal.example/api/"; } }

    }
}
