/*
 * Lets the user estimate a meter reading for the contract held in static App fields, then
 * photograph the meter and post the reading. LancerSimulation asks the server for an estimate of
 * the entered index. An estimate with an empty MESSAGE hides the index button and shows the photo
 * button; a message puts the page back to index entry. ChargerPhoto keeps the taken file in
 * photoFile and shows the send button, and EnvoyerReleve uploads that file with the index. The two
 * network methods share IsBusy, so while one runs, a call to either returns at once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Resources;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;

using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;

using quadetor.Models;
using quadetor.Services;
using quadetor.Views;

namespace quadetor.ViewModels
{
    /// <summary>
    /// Properties with backing fields raise change notices by string name, so renaming a property
    /// also means changing the string passed to OnPropertyChanged.
    /// </summary>
    public class ReleverPhotoViewModel : BaseViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// These auto-properties raise nothing when set; the constructor assigns each one and then
        /// calls OnPropertyChanged by name so that bindings refresh.
        /// </summary>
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
        public Contrats contrat { get; set; }

        /// <summary>
        /// The meter index under test: it is sent as INDEX to the estimate, starts the photo's file
        /// name and is posted as INDEX with the photo.
        /// </summary>
        public string IndexA { get; set; }


        /// <summary>
        /// Filled from CONSOMMATION only when an estimate comes back without a message.
        /// </summary>
        public string LblConso { get; set; }

        /// <summary>
        /// Holds either the result heading or the server's MESSAGE, depending on the estimate.
        /// </summary>
        public string MsgErreur { get; set; }

        bool _StackLayoutVisible;
        public bool StackLayoutVisible { get { return _StackLayoutVisible; } set { _StackLayoutVisible = value; OnPropertyChanged("StackLayoutVisible"); } }

        public string LblMontant { get; set; }

        private readonly Acr.UserDialogs.IUserDialogs dialogs;
        public Facture factures { get; set; }

        public ObservableCollection<Facture> FactPaieList { get; set; }
        public Command LoadFactPaieCommand { get; set; }
        public ICommand LancerSimulationCommand { get; set; }
        public ICommand CmdPhotoClick { get; set; }
        public ICommand EnvoyerCommand { get; set; }
        bool _ResultatEstimation_IsVisible;
        public bool ResultatEstimation_IsVisible { get { return _ResultatEstimation_IsVisible; } set { _ResultatEstimation_IsVisible = value; OnPropertyChanged("ResultatEstimation_IsVisible"); } }

        bool _BtnIndexVisible;
        public bool BtnIndexVisible { get { return _BtnIndexVisible; } set { _BtnIndexVisible = value; OnPropertyChanged("BtnIndexVisible"); } }

        bool _PhotoVisible;
        public bool PhotoVisible { get { return _PhotoVisible; } set { _PhotoVisible = value; OnPropertyChanged("PhotoVisible"); } }

        bool _BtnSendVisible;
        public bool BtnSendVisible { get { return _BtnSendVisible; } set { _BtnSendVisible = value; OnPropertyChanged("BtnSendVisible"); } }

        /// <summary>
        /// Switched together with PhotoVisible in LancerSimulation: true after a message-free
        /// estimate, false after a message.
        /// </summary>
        bool _BtnphotoImageSource;
        public bool BtnphotoImageSource { get { return _BtnphotoImageSource; } set { _BtnphotoImageSource = value; OnPropertyChanged("BtnphotoImageSource"); } }

        bool _BtnIndexIsEnabled;
        public bool BtnIndexIsEnabled { get { return _BtnIndexIsEnabled; } set { _BtnIndexIsEnabled = value; OnPropertyChanged("BtnIndexIsEnabled"); } }

        /// <summary>
        /// ChargerPhoto writes to this Image's Source, so the page must set it through
        /// PhotoImageSource before a photo is taken.
        /// </summary>
        private Xamarin.Forms.Image photoImageSource;

        /// <summary>
        /// Null until ChargerPhoto returns a file; EnvoyerReleve reads its stream, and the send
        /// button only appears once it is set.
        /// </summary>
        private MediaFile photoFile;

        private readonly ApiServices _apiServices;

        public Xamarin.Forms.Image PhotoImageSource
        {
            get
            {
                return photoImageSource;
            }
            set
            {
                photoImageSource = value;
                OnPropertyChanged("PhotoImageSource");
            }
        }

        /// <summary>
        /// Copies the current contract from static App fields, so App must hold them before this
        /// page is built. The index button's two flags are set through their fields, which raises
        /// no change notice.
        /// </summary>
        public ReleverPhotoViewModel()
        {
            dialogs = UserDialogs.Instance;
            _BtnIndexVisible = true;
            _BtnIndexIsEnabled = true;
            _apiServices = new ApiServices();
            try
            {
                Title = "Estimer Conso  - Contrat N° " + App.NUM_CONTRAT.ToString();
                LancerSimulationCommand = new Command(async () => await LancerSimulation());
                CmdPhotoClick = new Command(async () => await ChargerPhoto());
                EnvoyerCommand = new Command(async () => await EnvoyerReleve());
                FactPaieList = new ObservableCollection<Facture>();
                StackLayoutVisible = false;

                ResultatEstimation_IsVisible = false;
                NUM_CONTRAT = App.NUM_CONTRAT;
                OnPropertyChanged("NUM_CONTRAT");

                NUM_PL = App.NUM_PL;
                OnPropertyChanged("NUM_PL");

                IndexA = App.IndexA;
                OnPropertyChanged("IndexA");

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
                // A failure is only reported to App Center, with device details and the contract
                // number. Commands assigned before the failing line still work.
                var properties = new Dictionary<string, string> { { "Devise", DeviceInfo.Name.ToString() + "," + DeviceInfo.Platform.ToString() + "," + DeviceInfo.VersionString.ToString() + "," + DeviceInfo.Manufacturer.ToString() + "," + DeviceInfo.Model.ToString() }, { "Contrat", App.NUM_CONTRAT.ToString() } };
                Crashes.TrackError(ex, properties);
            }
        }

        /// <summary>
        /// The photo step of a reading: the index accepted on the reading's page is shown.
        /// </summary>
        public ReleverPhotoViewModel(Releve releve, string indexA) : this()
        {
            // Overrides the App.IndexA value that the chained constructor has just set.
            IndexA = indexA;
            OnPropertyChanged("IndexA");
        }


        /// <summary>
        /// The query values are joined into the URL as they are. For example, contract 12, meter A1
        /// and index 350 give estimation?NUM_CONTRAT=12&amp;COMPTEUR=A1&amp;INDEX=350.
        /// </summary>
        private async Task LancerSimulation()
        {

            if (NetworkCheck.IsInternet())
            {
                if (IsBusy)
                    return;

                IsBusy = true;
                try
                {
                    using HttpClient client = new HttpClient();
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", App.Token);
                    using HttpResponseMessage response = await client.GetAsync(Constants.BaseApiAddress + "estimation?NUM_CONTRAT=" + App.NUM_CONTRAT.ToString() + "&COMPTEUR=" + App.CODE_CPTEUR + "&INDEX=" + IndexA);

                    if (response.IsSuccessStatusCode)
                    {
                        string resultats = await response.Content.ReadAsStringAsync();
                        // The estimate list is read from the Data key of the response. A body
                        // without that key throws here and ends in the catch block.
                        JObject o = JsonConvert.DeserializeObject<dynamic>(resultats);
                        var result = o.SelectToken("Data").ToObject<List<Estimation>>();
                        FactPaieList.Clear();
                        // Each item overwrites the same labels and flags, so with several items
                        // the last one decides what is shown. An empty list changes nothing, but
                        // the panel is still shown.
                        foreach (var item in result)
                        {
                            // An empty MESSAGE marks a valid estimate: the index button is hidden
                            // and disabled, and the photo step opens.
                            if (item.MESSAGE.Equals(""))
                            {
                                MsgErreur = "-- Résultat de votre estimation -- ";
                                OnPropertyChanged("MsgErreur");
                                PhotoVisible = true;
                                BtnIndexVisible = false;
                                BtnphotoImageSource = true;
                                BtnIndexIsEnabled = false;
                                LblConso = item.CONSOMMATION.ToString();
                                OnPropertyChanged("LblConso");
                                LblMontant = item.MONTANT.ToString();
                                OnPropertyChanged("LblMontant");
                                ResultatEstimation_IsVisible = true;
                            }
                            else
                            {
                                // Any message is shown as the error, and the page returns to index
                                // entry so the user can change IndexA and run the estimate again.
                                PhotoVisible = false;
                                BtnIndexVisible = true;
                                BtnphotoImageSource = false;
                                BtnIndexIsEnabled = true;
                                ResultatEstimation_IsVisible = false;
                                MsgErreur = item.MESSAGE;
                                OnPropertyChanged("MsgErreur");
                            }
                        }
                        StackLayoutVisible = true;
                        return;
                    }
                    // A non-success status hides the result panel silently.
                    StackLayoutVisible = false;
                    return;
                }
                catch (Exception ex)
                {
                    // A failed request or parse shows the exception text, hides both result panels
                    // and reports the error.
                    dialogs.Alert(ex.Message);
                    StackLayoutVisible = false;
                    ResultatEstimation_IsVisible = false;
                    var properties = new Dictionary<string, string> { { "Devise", DeviceInfo.Name.ToString() + "," + DeviceInfo.Platform.ToString() + "," + DeviceInfo.VersionString.ToString() + "," + DeviceInfo.Manufacturer.ToString() + "," + DeviceInfo.Model.ToString() }, { "Contrat", App.NUM_CONTRAT.ToString() } };
                    Crashes.TrackError(ex, properties);
                    return;
                }
                finally
                {
                    // Runs on every return inside the try, so the next estimate or send is never
                    // blocked.
                    IsBusy = false;
                }
            }

            // Reached only offline: every path of the connected branch returns.
            dialogs.Alert("Vérifiez votre connexion Internet et réessayer ", "Absence de connexion internet", "ESSAYER DE NOUVEAU");



        }


        /// <summary>
        /// Takes a photo with the camera and shows it in the page's Image, then shows the send
        /// button; EnvoyerReleve uploads it.
        /// </summary>
        private async Task ChargerPhoto()
        {
            // The media plugin must be initialised before the camera checks below can be read.
            await CrossMedia.Current.Initialize();

            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                dialogs.Alert("No Camera", ":( No camera available.", "OK");
                return;
            }

            // The file name starts with the current index, so two photos for the same index use
            // the same name in the "quadetor" directory.
            var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                Directory = "quadetor",
                Name = IndexA + "file.jpg"
            });

            // A null file means no photo was taken, for example when the user cancels the camera.
            // The current photo and the send button stay as they were.
            if (file == null)
                return;


            // The stream is opened lazily, each time the image source asks for it. The page hands
            // its Image over in PhotoImageSource.
            photoImageSource.Source = ImageSource.FromStream(() =>
            {
                return file.GetStream();
            });
            // Kept for EnvoyerReleve. The send button appears only after a photo exists.
            photoFile = file;
            BtnSendVisible = true;

        }

        /// <summary>
        /// Posts the contract, the index and the photo as the customer's reading, which then waits
        /// for the utility's check; the user is told and the photo step closes.
        /// </summary>
        private async Task EnvoyerReleve()
        {
            // Offline, it only shows the connection alert. Online, a call made while another
            // request is busy is ignored.
            if (NetworkCheck.IsInternet())
            {
                if (IsBusy)
                    return;

                IsBusy = true;
                try
                {
                    // The whole photo is copied into memory. Json.NET writes the byte array PHOTO
                    // as a base64 string in the JSON body.
                    var photo = new MemoryStream();
                    using (Stream stream = photoFile.GetStream())
                        stream.CopyTo(photo);

                    using HttpClient client = new HttpClient();
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", App.Token);
                    // The body has the form {"NUM_CONTRAT":12,"INDEX":"350","PHOTO":"<base64>"},
                    // posted to the releve endpoint with the same token header as the estimate.
                    var body = new StringContent(JsonConvert.SerializeObject(new { NUM_CONTRAT = App.NUM_CONTRAT, INDEX = IndexA, PHOTO = photo.ToArray() }), Encoding.UTF8, "application/json");
                    using HttpResponseMessage response = await client.PostAsync(Constants.BaseApiAddress + "releve", body);

                    if (response.IsSuccessStatusCode)
                    {
                        await dialogs.AlertAsync("Votre relève a été envoyée, elle sera étudiée par nos services.", "Relève envoyée", "OK");
                        // Closes the photo page by popping the modal stack, so the page must have
                        // been pushed modally.
                        await Application.Current.MainPage.Navigation.PopModalAsync();
                    }
                    else
                    {
                        // Shows only the status name, for example BadRequest. The page stays open,
                        // so the user can send again.
                        dialogs.Alert(response.StatusCode.ToString());
                    }
                }
                catch (Exception ex)
                {
                    dialogs.Alert(ex.Message);
                    var properties = new Dictionary<string, string> { { "Devise", DeviceInfo.Name.ToString() + "," + DeviceInfo.Platform.ToString() + "," + DeviceInfo.VersionString.ToString() + "," + DeviceInfo.Manufacturer.ToString() + "," + DeviceInfo.Model.ToString() }, { "Contrat", App.NUM_CONTRAT.ToString() } };
                    Crashes.TrackError(ex, properties);
                }
                finally
                {
                    IsBusy = false;
                }
                // Skips the offline alert below once the online branch has run.
                return;
            }

            dialogs.Alert("Vérifiez votre connexion Internet et réessayer ", "Absence de connexion internet", "ESSAYER DE NOUVEAU");


        }

    }
}
