/*
 * Loads the readings of the contract held in static App fields and turns each one into a display
 * row. ExecuteLoadItemsCommand fetches view_releves, copies each returned Releve into a new row
 * numbered from 1 in ORDRE, and then sets its status text, images, colour, a status code in
 * STATUT_RELEVE and whether the amount is shown. TMP_RELV_STATUT values 990, 991 and 992 choose
 * the row directly. Other values are classified from INDEX_A, CONSOMMATION, DATE_RELEVE and
 * FACTURE_FAITE. The first row returned can become a prompt to send a new index, which also shows
 * a local notification.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.LocalNotifications;
using Xamarin.Essentials;
using Xamarin.Forms;

using quadetor.Models;
using quadetor.Services;

namespace quadetor.ViewModels
{
    public class RelevesViewModel : BaseViewModel
    {
        private readonly ApiServices _apiServices = new ApiServices();

        public Contrats contrat { get; set; }

        public int NUM_CONTRAT { get; set; }
        public int PAYEUR { get; set; }
        public int POSITION { get; set; }
        public int UTILISATEUR { get; set; }
        public long SOLDE { get; set; }
        public string NOM { get; set; }
        public string ADRESSE { get; set; }
        public string ADR_PHYSIQUE { get; set; }
        public string NUM_PL { get; set; }
        public string CODE_CPTEUR { get; set; }
        public string IMAGE { get; set; }
        public string IMAGE2 { get; set; }
        /// <summary>
        /// A page-level flag set to true by the contract constructor; each row carries its own
        /// LabelMontant for the list.
        /// </summary>
        public bool LabelMontant { get; set; }
        public Releve releve { get; set; }

        public ObservableCollection<Releve> FactPaieList { get; set; }
        public Command LoadFactPaieCommand { get; set; }

        /// <summary>
        /// A call with no arguments binds to the parameterless constructor below, not to this one,
        /// because C# prefers the overload that needs no default values. This constructor copies no
        /// App contract fields; ExecuteLoadItemsCommand fills them after a load.
        /// </summary>
        public RelevesViewModel(Contrats contrats = null)
        {
            LabelMontant = true;
            OnPropertyChanged("LabelMontant");
            Title = "Ma relève - Contrat N° " + App.NUM_CONTRAT.ToString();
            contrat = contrats;
            LoadFactPaieCommand = new Command(async () => await ExecuteLoadItemsCommand());
            FactPaieList = new ObservableCollection<Releve>();

        }

        /// <summary>
        /// Copies the contract header from App at once. LabelMontant keeps its default of false
        /// here.
        /// </summary>
        public RelevesViewModel()
        {

            NUM_CONTRAT = App.NUM_CONTRAT;
            OnPropertyChanged("NUM_CONTRAT");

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

            Title = "Ma relève - Contrat N° " + App.NUM_CONTRAT.ToString();
            LoadFactPaieCommand = new Command(async () => await ExecuteLoadItemsCommand());
            FactPaieList = new ObservableCollection<Releve>();
        }

        /// <summary>
        /// A second call while loading returns at once. The list is cleared before the request, so
        /// a failed request leaves it empty rather than stale.
        /// </summary>
        async Task ExecuteLoadItemsCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                FactPaieList.Clear();
                using HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", App.Token);
                using HttpResponseMessage response = await client.GetAsync(Constants.BaseApiAddress + "view_releves?NUM_CONTRAT=" + App.NUM_CONTRAT);
                if (response.IsSuccessStatusCode)
                {
                    string resultats = await response.Content.ReadAsStringAsync();
                    JObject o = JsonConvert.DeserializeObject<dynamic>(resultats);
                    var result = o.SelectToken("Data").ToObject<List<Releve>>();
                    // Cleared again after the awaits, just before new rows are added.
                    FactPaieList.Clear();
                    // Numbers the rows from 1 in the order the server returns them. i == 1 picks
                    // out the first returned row for the prompt cases below.
                    int i = 0;
                    foreach (var item in result)
                    {
                        i++;
                        // These values stay in place unless a branch below overrides them. The
                        // FACTURE_SANS_CONSO branch only assigns LabelMontant when MONTANT > 0, so
                        // its other two outcomes keep the true set here.
                        Releve row = new Releve()
                        {
                            ORDRE = i,
                            STATUT = "Relève en cours",
                            NUM_RELEVE = item.NUM_RELEVE,
                            NOM_PERIODE = item.NOM_PERIODE,
                            LabelMontant = true,
                            DATE_RELEVE = " (RELEVE EN COURS)",
                            INDEX_A = item.INDEX_A,
                            CONSOMMATION = item.CONSOMMATION,
                            INDEX_R = item.INDEX_R,
                            IPM_RELEVE = item.IPM_RELEVE,
                            COS_PHI = item.COS_PHI,
                            PA = item.PA,
                            CONS_REA = item.CONS_REA,
                            DATE_PF = item.DATE_PF,
                            LIBELLE = item.LIBELLE,
                            ID_CONTRAT = item.ID_CONTRAT,
                            NATRELEVE = item.NATRELEVE,
                            COMENT = item.COMENT,
                            DATE_EMISSION = item.DATE_EMISSION,
                            NUM_FACTURE = item.NUM_FACTURE,
                            MONTANT = item.MONTANT,
                            TMP_RELV_STATUT = item.TMP_RELV_STATUT,
                            TMP_RELV_PHOTO = item.TMP_RELV_PHOTO,
                            TMP_RELV_NUM_RELEVE = item.TMP_RELV_NUM_RELEVE,
                            TMP_REVL_DATE_RELEVE = item.TMP_REVL_DATE_RELEVE,
                            TMP_RELV_NOUVEAU_INDEX = item.TMP_RELV_NOUVEAU_INDEX,
                            TMP_RELV_COMMENT = item.TMP_RELV_COMMENT,
                            IMAGE = "old_meter.png",
                            IMAGE2 = "hourglass.png",
                            COULEUR = "#FFCFAA"
                        };
                        // The three known status codes decide the row on their own. Any other
                        // value, including 0, falls to the field-based checks in default.
                        switch (item.TMP_RELV_STATUT)
                        {
                            case 990:
                                System.Console.WriteLine("IndexEnvoye");
                                row.STATUT = "Demande en étude (en cours)";
                                row.DATE_RELEVE = item.DATE_RELEVE;
                                row.STATUT_RELEVE = "EN_ETUDE";
                                row.IMAGE = "old_meter.png";
                                row.IMAGE2 = "hourglass.png";
                                row.COULEUR = "#FFFFFF";
                                row.LabelMontant = false;
                                break;
                            case 991:
                                System.Console.WriteLine("IndexAccepte");
                                row.STATUT = "Relève facturé avec succès";
                                row.DATE_RELEVE = item.DATE_RELEVE;
                                row.STATUT_RELEVE = "ACCEPTE";
                                row.IMAGE = "old_meter.png";
                                row.IMAGE2 = "success.png";
                                row.COULEUR = "#e7ffec";
                                // Only "O" shows the amount; any other FACTURE_FAITE value hides
                                // it.
                                if (item.FACTURE_FAITE == "O")
                                {
                                    row.LabelMontant = true;
                                }
                                else
                                {
                                    row.LabelMontant = false;
                                }
                                break;
                            case 992:
                                System.Console.WriteLine("IndexRejete");
                                row.STATUT = "Demande rejeté";
                                row.DATE_RELEVE = item.DATE_RELEVE;
                                row.STATUT_RELEVE = "REJETE";
                                row.IMAGE = "old_meter.png";
                                row.IMAGE2 = "message.png";
                                row.COULEUR = "#FFCFAA";
                                row.LabelMontant = false;
                                // A rejected reading at the top of the list turns into a request
                                // to send the index, with status ATTENTE, the click image and a
                                // notification.
                                if (i == 1)
                                {
                                    row.STATUT_RELEVE = "ATTENTE";
                                    row.STATUT = "Transmettre l'index compteur";
                                    row.IMAGE2 = "clickhere.png";
                                    CrossLocalNotifications.Current.Show("Cher(e) " + App.NomClient, "relever votre compteur WELNETOR", 0);
                                }
                                break;
                            default:
                                // Single & evaluates all four comparisons, which works the same
                                // here because none of them has side effects. For example, INDEX_A
                                // 0, CONSOMMATION 0, DATE_RELEVE "" and FACTURE_FAITE "N" give
                                // ENCOURS.
                                if ((item.INDEX_A == 0) & (item.CONSOMMATION == 0) & (item.DATE_RELEVE == "") & (item.FACTURE_FAITE != "O"))
                                {
                                    row.STATUT = "Relève en cours !";
                                    row.DATE_RELEVE = item.DATE_RELEVE;
                                    row.STATUT_RELEVE = "ENCOURS";
                                    row.IMAGE = "old_meter.png";
                                    row.IMAGE2 = "hourglass.png";
                                    row.COULEUR = "#FFFFFF";
                                    row.LabelMontant = false;
                                    if (i == 1)
                                    {
                                        // Unlike the rejected and FACTURE_SANS_CONSO prompts, this
                                        // one keeps STATUT_RELEVE as ENCOURS instead of ATTENTE.
                                        row.STATUT_RELEVE = "ENCOURS";
                                        row.STATUT = "Transmettre l'index compteur";
                                        row.IMAGE2 = "clickhere.png";
                                        CrossLocalNotifications.Current.Show("Cher(e) " + App.NomClient, "relever votre compteur WELNETOR, c'est votre période !", 0);
                                    }
                                }
                                else if (((item.INDEX_A > 0) & (item.CONSOMMATION == 0)) & (item.DATE_RELEVE != "") & (item.FACTURE_FAITE == "N"))
                                {
                                    row.STATUT = "Facturation en cours";
                                    row.DATE_RELEVE = item.DATE_RELEVE;
                                    row.STATUT_RELEVE = "FACTURATION_ENCOURS";
                                    row.IMAGE = "old_meter.png";
                                    row.IMAGE2 = "hourglass.png";
                                    row.COULEUR = "#FFFFFF";
                                    row.LabelMontant = false;
                                }
                                else if ((item.CONSOMMATION == 0) & (item.DATE_RELEVE != "") & (item.FACTURE_FAITE == "O"))
                                {
                                    row.DATE_RELEVE = item.DATE_RELEVE;
                                    row.STATUT_RELEVE = "FACTURE_SANS_CONSO";
                                    row.IMAGE = "old_meter.png";
                                    row.COULEUR = "white";
                                    if (i == 1)
                                    {
                                        row.STATUT_RELEVE = "ATTENTE";
                                        row.STATUT = "Transmettre l'index compteur";
                                        row.IMAGE2 = "clickhere.png";
                                        CrossLocalNotifications.Current.Show("Cher(e) " + App.NomClient, "relever votre compteur WELNETOR", 0);
                                    }
                                    else if (item.MONTANT > 0)
                                    {
                                        row.STATUT = "Terminé";
                                        row.IMAGE2 = "facture_welnetor.png";
                                        row.LabelMontant = true;

                                    }
                                    else
                                    {
                                        row.STATUT = "Facturé 0 DJF";
                                        row.IMAGE2 = "excla.png";
                                    }
                                }

                                else if ((item.INDEX_A > 0) & (item.CONSOMMATION > 0) & (item.DATE_RELEVE != "") & (item.FACTURE_FAITE == "O"))
                                {
                                    row.STATUT = "Cette relève est facturé";
                                    row.STATUT_RELEVE = "FACTURE_AVEC_CONSO";
                                    row.DATE_RELEVE = item.DATE_RELEVE;
                                    row.IMAGE = "old_meter.png";
                                    row.IMAGE2 = "facture_welnetor.png";
                                    row.COULEUR = "#e7ffec";
                                    row.LabelMontant = true;
                                }
                                else if ((item.INDEX_A > 0) & (item.CONSOMMATION > 0) & (item.DATE_RELEVE != "") & (item.FACTURE_FAITE == "N"))
                                {
                                    row.STATUT = "Facturation en cours";
                                    row.DATE_RELEVE = item.DATE_RELEVE;
                                    row.STATUT_RELEVE = "FACTURATION_ENCOURS";
                                    row.IMAGE = "old_meter.png";
                                    row.IMAGE2 = "hourglass.png";
                                    row.COULEUR = "#FFFFFF";
                                    row.LabelMontant = false;
                                }
                                else
                                {
                                    row.STATUT = "...";
                                    row.STATUT_RELEVE = "RELEVE";
                                    row.DATE_RELEVE = item.DATE_RELEVE;
                                    row.IMAGE = "old_meter.png";
                                    row.IMAGE2 = "excla.png";
                                    row.COULEUR = "#e7ffec";
                                    row.LabelMontant = false;
                                }
                                break;
                        }
                        // Each server item yields exactly one row, whatever branch it took.
                        FactPaieList.Add(row);
                    }
                }

                // Runs even when the status was not a success, because it sits outside that block,
                // so the header always reflects App.
                NUM_CONTRAT = App.NUM_CONTRAT;
                OnPropertyChanged("NUM_CONTRAT");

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


            }
            catch (Exception ex)
            {
                // Errors are only reported. Rows added before the exception stay in the list.
                var properties = new Dictionary<string, string> { { "Devise", DeviceInfo.Name.ToString() + "," + DeviceInfo.Platform.ToString() + "," + DeviceInfo.VersionString.ToString() + "," + DeviceInfo.Manufacturer.ToString() + "," + DeviceInfo.Model.ToString() }, { "Contrat", App.NUM_CONTRAT.ToString() } };
                Crashes.TrackError(ex, properties);
            }
            finally
            {
                // Always reset, so a later load is not blocked after a failure.
                IsBusy = false;
            }
        }



    }
}
