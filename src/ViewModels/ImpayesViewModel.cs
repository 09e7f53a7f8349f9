/*
 * Copies the current contract's account fields from static App properties into bindable
 * properties, builds an HTML page holding a Highcharts column chart from App.ConsosList, and loads
 * the contract's account movements from the API into FactPaieList. The constructor builds the
 * chart only when App.ConsosList is set, then starts LoadFactPaieCommand, whose handler returns
 * early while IsBusy is true. The load also refreshes App.MsgHtml, but the constructor copies
 * App.MsgHtml into MsgHtml right after starting the load, before its network awaits finish. Errors
 * in both paths are reported to App Center Crashes with device details and the contract number.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.ComponentModel;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Collections.ObjectModel;
using quadetor.Models;
using System.Collections.Generic;
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using quadetor.Views;

namespace quadetor.ViewModels
{
    public class ImpayesViewModel : BaseViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// The chart reads App.ConsosList directly; this collection is only created empty in the
        /// constructor.
        /// </summary>
        public ObservableCollection<Conso> ConsosList { get; set; }
        public string ReportHtml { get; set; }
        public string MsgHtml { get; set; }
        public int NUM_CONTRAT { get; set; }
        public string PROCHAINE_RELEVE { get; set; }
        public int PAYEUR { get; set; }
        public int POSITION { get; set; }
        public int UTILISATEUR { get; set; }
        public long SOLDE { get; set; }
        public string NOM { get; set; }
        public string ADRESSE { get; set; }
        public string ADR_PHYSIQUE { get; set; }
        public string NUM_PL { get; set; }
        public string CODE_CPTEUR { get; set; }
        public int PS { get; set; }
        public string TARIF { get; set; }
        public string IMAGE { get; set; }
        public Facture factures { get; set; }
        public ObservableCollection<Facture> FactPaieList { get; set; }
        public Command LoadFactPaieCommand { get; set; }
        /// <summary>
        /// Dialog service used for the no-connection alert during the load.
        /// </summary>
        IUserDialogs instance = UserDialogs.Instance;
        /// <summary>
        /// Used only to fetch the home-page message after the movements request.
        /// </summary>
        private readonly quadetor.Services.ApiServices _apiServices = new quadetor.Services.ApiServices();

        /// <summary>
        /// Each copied field is followed by OnPropertyChanged because these are plain
        /// auto-properties that do not raise it themselves.
        /// </summary>
        public ImpayesViewModel()
        {
            NUM_CONTRAT = App.NUM_CONTRAT;
            OnPropertyChanged("NUM_CONTRAT");

            PROCHAINE_RELEVE = App.PROCHAINE_RELEVE;
            OnPropertyChanged("PROCHAINE_RELEVE");

            NUM_PL = App.NUM_PL;
            OnPropertyChanged("NUM_PL");

            ADRESSE = App.ADRESSE;
            OnPropertyChanged("ADRESSE");

            SOLDE = App.SOLDE;
            OnPropertyChanged("SOLDE");

            NOM = App.NOM;
            OnPropertyChanged("NOM");

            CODE_CPTEUR = App.CODE_CPTEUR;
            OnPropertyChanged("CODE_CPTEUR");

            PS = App.PS;
            OnPropertyChanged("PS");

            TARIF = App.TARIF;
            OnPropertyChanged("TARIF");


            ConsosList = new ObservableCollection<Conso>();

            // BuildReportHtml walks App.ConsosList, so it runs only when a list has been stored
            // there.
            if (App.ConsosList != null)
            {
                BuildReportHtml();
            }

            FactPaieList = new ObservableCollection<Facture>();
            LoadFactPaieCommand = new Command(async () => await ExecuteLoadItemsCommand());
            // FactPaieList was created two lines above, so this condition always holds and the
            // load starts on every construction; Execute returns once the handler reaches its
            // first await.
            if (FactPaieList.Count == 0)
            {
                LoadFactPaieCommand.Execute(null);
            }
        
            MsgHtml = App.MsgHtml;
        }

        /// <summary>
        /// Any failure is reported to Crashes and ReportHtml is left unset.
        /// </summary>
        void BuildReportHtml ()
        {
            NUM_CONTRAT = App.NUM_CONTRAT;

            OnPropertyChanged("NUM_CONTRAT");

            try
            {
              // find the mois with a bigger array openinng
                string[] TheBiggerMois = null;
                // Keeps the first Conso with the longest Mois2, and ties keep the earlier one:
                // lengths 3, 12, 12 pick the second entry. An empty App.ConsosList leaves
                // TheBiggerMois null, so the month loop below throws and the catch reports it.
                foreach (Conso cons in App.ConsosList)
                {
                    if (TheBiggerMois == null)
                    {
                        TheBiggerMois = cons.Mois2;
                    }
                    if (cons.Mois2.Length > TheBiggerMois.Length)
                    {
                        TheBiggerMois = cons.Mois2;
                    }
                }
                
               
               // The page loads Highcharts and jQuery by URL, so the chart renders only when the
               // web view can reach them. The contract number is written into the subtitle, and
               // the options object stays open until the closing string below.
               string ReportHtmlTest1 = "<html><head><script src=\"https://code.highcharts.com/highcharts.js\"></script><script src=\"https://code.jquery.com/jquery-3.0.0.min.js\"></script></head><body><script> $(document).ready(function(){Highcharts.chart('container', {   colors: ['#fed9ac','#8bbc21','#ef6743'], chart: {        type: 'column'    },    title: {        text: 'Suivi de conso en Kwh'    },    subtitle: {        text: 'Contrat: "+ App.NUM_CONTRAT +" '    },    xAxis: {        categories: [";

                string ReportHtmlTest2 = ReportHtmlTest1;
                foreach (string month in TheBiggerMois)
                {
                    // Each month becomes a quoted category followed by a comma: Jan, Fev gives
                    // 'Jan' ,'Fev' , and a JavaScript array literal accepts that last comma before
                    // the closing bracket.
                    ReportHtmlTest2 = ReportHtmlTest2 + "'"+month+"' ,";
                }

                // Closes the categories, adds the axis, tooltip, legend and credits options, and
                // opens the series array.
                ReportHtmlTest2 += " ],        title: {            text: null        }    },    yAxis: {        min: 0,        title: {            text: 'Conso (Kwh)',            align: 'high'        },        labels: {            overflow: 'justify'        }    },    tooltip: {        valueSuffix: ' Kwh'    },    plotOptions: {            series: {                pointPadding:0.01            },        bar: {            dataLabels: {                enabled: false            }        }    },    legend: {        layout: 'horizontal',        align: 'right',        verticalAlign: 'top',        x: 10,        y: 10,        floating: false,        borderWidth: 1,        backgroundColor: ((Highcharts.theme && Highcharts.theme.legendBackgroundColor) || '#FFFFFF'),        shadow: false    },    credits: {        enabled: false    },    series: [";

                foreach (Conso conso in App.ConsosList)
                {
                    // One series per Conso, named by Annee. Its values line up by position with
                    // the categories of the longest Mois2: Consos2 120, -1, 95 gives data:
                    // [120,null,95, ].
                    ReportHtmlTest2 = ReportHtmlTest2 + "{ name: '"+conso.Annee+"' ,data: [";

                    // Values below zero are not plotted: null keeps the later points under their
                    // own months.
                    foreach (int cons in conso.Consos2)
                    {
                        if (cons > -1)
                        {
                            ReportHtmlTest2 = ReportHtmlTest2 + cons.ToString() + ",";  
                        }
                        else
                        {
                            ReportHtmlTest2 = ReportHtmlTest2 + "null,";
                        }
                                                                           
                    }
                    ReportHtmlTest2 += " ] },"; 
                }

                // Closes the series, the chart options and the ready callback, then adds the div
                // whose id matches the chart target.
                ReportHtmlTest2 += " ]});});</script><div id=\"container\" style=\"width: auto; height: 450px; margin: 0 auto\"></div></body></html>";

                ReportHtml = ReportHtmlTest2;
            }
            catch (Exception ex)
            {

                // Devise packs device name, platform, OS version, manufacturer and model into one
                // comma-separated value; Contrat holds the contract number.
                var properties = new Dictionary<string, string> {
                 {"Devise", DeviceInfo.Name.ToString()+','+DeviceInfo.Platform.ToString()+','+ DeviceInfo.VersionString.ToString()+ ','+ DeviceInfo.Manufacturer.ToString()+ ','+ DeviceInfo.Model.ToString()},
                 {"Contrat", App.NUM_CONTRAT.ToString()}};

                // The exception is reported and not rethrown, so the view model is still
                // constructed.
                Crashes.TrackError(ex, properties);

            }

        }

        async Task ExecuteLoadItemsCommand()
        {

            // The constructor and any later Execute share one IsBusy flag, so a second run during
            // a load does nothing.
            if (IsBusy)
                return;

            IsBusy = true;
            
            try
            {
                if (NetworkCheck.IsInternet())
                {
               
                // Clearing before the request means a failed or non-success response leaves the
                // list empty rather than showing earlier rows.
                FactPaieList.Clear();
               
                using HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // App.Token is sent as the whole Authorization header value, with no scheme added
                // here.
                client.DefaultRequestHeaders.Add("Authorization", App.Token);
                using HttpResponseMessage response = await client.GetAsync(Constants.BaseApiAddress + "impayes?NUM_CONTRAT=" + App.NUM_CONTRAT);
                       
                        // A non-success status adds no rows and shows no alert; the message fetch
                        // below still runs.
                        if (response.IsSuccessStatusCode)
                        {
                            string content = await response.Content.ReadAsStringAsync();

                            // Assigning the dynamic result to JObject needs the body to be a JSON
                            // object; any other shape throws into the catch.
                            JObject json = JsonConvert.DeserializeObject<dynamic>(content);
                          
                            // Rows are read from the Data array of that object.
                            List<Facture> mouvements = json.Value<JArray>("Data").ToObject<List<Facture>>();

                            FactPaieList.Clear();

                            foreach (Facture mouvement in mouvements)
                            {
                                // The type is matched by exact string. Rows are copied into new
                                // Facture objects so that the list shows a prefixed date and an
                                // icon.
                                if (mouvement.LIBELLE_TYPE_MVT == "FACTURE ENERGIE PERIODIQUE")
                                {
                                    FactPaieList.Add(new Facture
                                    {
                                        TRID = mouvement.TRID,
                                        LIBELLE_TYPE_MVT = mouvement.LIBELLE_TYPE_MVT,
                                        TRDATE = "Emis le " + mouvement.TRDATE,
                                        NUM_CONTRAT = mouvement.NUM_CONTRAT,
                                        DEBIT = mouvement.DEBIT,
                                        IMAGE = "facture_welnetor.png"
                                    });
                                }
                                else if (mouvement.LIBELLE_TYPE_MVT == "ENCAISSEMENT")
                                {
                                    // For a payment the CREDIT amount is placed in DEBIT, so the
                                    // list reads one amount field for every row.
                                    FactPaieList.Add(new Facture
                                    {
                                        TRID = mouvement.TRID,
                                        LIBELLE_TYPE_MVT = mouvement.LIBELLE_TYPE_MVT,
                                        TRDATE = "Encaissé le " + mouvement.TRDATE,
                                        NUM_CONTRAT = mouvement.NUM_CONTRAT,
                                        DEBIT = mouvement.CREDIT,
                                        IMAGE = "encaissement.png"
                                    });
                                }
                                else
                                {
                                    // Other movements show the net amount: DEBIT 5000 and CREDIT
                                    // 2000 give 3000.
                                    FactPaieList.Add(new Facture
                                    {
                                        TRID = mouvement.TRID,
                                        LIBELLE_TYPE_MVT = mouvement.LIBELLE_TYPE_MVT,
                                        TRDATE = "Date " + mouvement.TRDATE,
                                        NUM_CONTRAT = mouvement.NUM_CONTRAT,
                                        DEBIT = (mouvement.DEBIT - mouvement.CREDIT),
                                        IMAGE = "facture_welnetor.png"
                                        }
                                    );
                                }
                            }
                        }

                        //   Get Message For home page
                        App.MsgHtml =  await _apiServices.GetMsgView();
         
                    
                }
                else
                {
                    // IsBusy is cleared before awaiting the alert, so the load can be started
                    // again while the dialog is open.
                    IsBusy = false;
                    await instance.AlertAsync("Vérifiez votre connexion Internet et réessayer ", "Absence de connexion internet", "ESSAYER DE NOUVEAU");
                }
              
                // The finally block still runs on this return.
                return;
            }
            catch (Exception ex)
            {
                // Failures in the request, the parsing or the message fetch land here; nothing is
                // shown to the user.
                IsBusy = false;

                var properties = new Dictionary<string, string> {
                 {"Devise", DeviceInfo.Name.ToString()+','+DeviceInfo.Platform.ToString()+','+ DeviceInfo.VersionString.ToString()+ ',' + DeviceInfo.Manufacturer.ToString() + ',' + DeviceInfo.Model.ToString()},
                 {"Contrat", App.NUM_CONTRAT.ToString()}};

                Crashes.TrackError(ex, properties);

            }
            finally
            {
                // Clears IsBusy on every exit from the try, including the catch.
                IsBusy = false;
            }
        }

    }
}
