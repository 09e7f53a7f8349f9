/*
 * Drives the meter-reading screen for the current contract. It copies customer details from static
 * App fields and picks the status banner, photo and action visibility from the stored Releve. When
 * the user submits an index, it runs an estimation request. CheckForm reads the static
 * Relevelocal, which the constructor taking a Releve stores, so the parameterless constructor
 * shows whatever was stored last. LancerSimulation, bound to LancerSimulationCommand, either shows
 * the server's message in MsgErreur or opens the photo page with the typed index. Failures go to a
 * dialog and to App Center Crashes with device and contract properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using quadetor.Models;
using quadetor.Services;
using quadetor.Views;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace quadetor.ViewModels
{
	/// <summary>
	/// Declares its own PropertyChanged event, and every notification in this class is raised
	/// through it, including those from the explicit OnPropertyChanged calls.
	/// </summary>
	public class ReleverIndexViewModel : BaseViewModel, INotifyPropertyChanged
	{

		#region Variables


		/// <summary>
		/// Shared Acr.UserDialogs instance, used for every alert this view model shows: HTTP
		/// status, exception text and the offline warning.
		/// </summary>
		IUserDialogs dialogs = UserDialogs.Instance;
        bool _ResultatEstimation_IsVisible;
        bool _InfoIsVisible;
        bool _ImageReleveInfoIsVisible;
        bool _SendAutoReleveInfoIsVisible;
        private readonly ApiServices _apiServices = new ApiServices();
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

        /// <summary>
        /// Toggles the whole status banner. Every branch of CheckForm that matches sets it to true.
        /// </summary>
        public bool InfoIsVisible
        {
            get { return _InfoIsVisible; }
            set
            {

                _InfoIsVisible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("InfoIsVisible"));
            }
        }
        /// <summary>
        /// Shows the submitted meter photo. Only the 990, 991 and rejected-while-ATTENTE cases turn
        /// it on, and those are the cases that also load GetImageSource.
        /// </summary>
        public bool ImageReleveInfoIsVisible
        {
            get { return _ImageReleveInfoIsVisible; }
            set
            {

                _ImageReleveInfoIsVisible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ImageReleveInfoIsVisible"));
            }
        }
        /// <summary>
        /// Shows the self-reading action. It is on only when the customer is expected to send an
        /// index: rejected-while-ATTENTE, ATTENTE and ENCOURS.
        /// </summary>
        public bool SendAutoReleveInfoIsVisible
        {
            get { return _SendAutoReleveInfoIsVisible; }
            set
            {
                _SendAutoReleveInfoIsVisible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SendAutoReleveInfoIsVisible"));
            }
        }

        /// <summary>
        /// Hides the base method so that notifications go through this class's PropertyChanged
        /// event.
        /// </summary>
        new public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// These three are plain auto-properties that raise nothing when set, so CheckForm calls
        /// OnPropertyChanged for them by hand after assigning them.
        /// </summary>
        public string SourceImageInfo { get; set; }
        public string MessageTitle { get; set; }
        public string MessageDesc { get; set; }

        #endregion

        public Contrats contrat { get; set; }

        public string IndexAEntry { get; set; }
        public string LblConso { get; set; }
        public string MsgErreur { get; set; }
        bool _StackLayoutVisible;
        public bool StackLayoutVisible { get { return _StackLayoutVisible; } set { _StackLayoutVisible = value; OnPropertyChanged("StackLayoutVisible"); } }
        public string LblMontant { get; set; }

        public Facture factures { get; set; }
        public ObservableCollection<Facture> FactPaieList { get; set; }
        /// <summary>
        /// Static, so it is shared by every instance. The Releve stored by the second constructor
        /// stays in place for later instances built with the parameterless constructor.
        /// </summary>
        public static Releve Relevelocal { get; set; }
        Xamarin.Forms.ImageSource imageSource { get; set; }
        public Command LoadFactPaieCommand { get; set; }
        public ICommand LancerSimulationCommand { get; set; }
        public ICommand CmdPhotoClick { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The setter already raises the notification, so the extra
        /// OnPropertyChanged("GetImageSource") calls in CheckForm make bindings receive it twice.
        /// </summary>
        public ImageSource GetImageSource {
            get { return imageSource; }
            set
            {
                imageSource = value;
                //notify UI of changes
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("GetImageSource"));
            }
        }
        /// <summary>
        /// Cleared when the estimation request throws.
        /// </summary>
        public bool ResultatEstimation_IsVisible
        {
            get => _ResultatEstimation_IsVisible; set
            {
                _ResultatEstimation_IsVisible = value;
                OnPropertyChanged("ResultatEstimation_IsVisible");
            }
        }
        /// <summary>
        /// Reuses the static Relevelocal from an earlier construction. If none was stored,
        /// CheckForm throws, and the exception is reported to Crashes instead of being rethrown,
        /// leaving the banner hidden.
        /// </summary>
        public ReleverIndexViewModel()
        {

            // The contract number comes from App, not from this instance, so the title matches
            // NUM_CONTRAT, which is set a few lines below.
            Title = "Estimer Conso  - Contrat N° " + App.NUM_CONTRAT;

            LancerSimulationCommand = new Command(async () => await LancerSimulation());
            FactPaieList = new ObservableCollection<Facture>();

            // Notifications raised inside a constructor reach no handler, since nothing can
            // subscribe before construction ends; bindings read these values when the page
            // attaches.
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
            try
            {
                CheckForm();
            }
            catch(Exception ex)
            {
				// The "Devise" value joins device name, platform, OS version, manufacturer and
				// model with commas, for example "Pixel,Android,12,Google,Pixel 5".
				var properties = new Dictionary<string, string>
				{
					{ "Devise", DeviceInfo.Name.ToString()+","+DeviceInfo.Platform.ToString()+ "," + DeviceInfo.VersionString.ToString() +","+DeviceInfo.Manufacturer.ToString()+","+ DeviceInfo.Model.ToString()},
					{ "Contrat", App.NUM_CONTRAT.ToString() }
				};
				Crashes.TrackError(ex, properties);
            }
        }

        /// <summary>
        /// Stores the item in the static Relevelocal before CheckForm reads it. The App fields are
        /// copied after the try block, so they are filled even when CheckForm throws.
        /// </summary>
        public ReleverIndexViewModel(Releve item)
        {
            Title = "Estimer Conso  - Contrat N° " + App.NUM_CONTRAT;
            try
            {
                LancerSimulationCommand = new Command(async () => await LancerSimulation());
                Relevelocal = item;
                FactPaieList = new ObservableCollection<Facture>();

                CheckForm();
            }
            catch(Exception ex){
				// This constructor reports only Device.RuntimePlatform, such as "Android" or
				// "iOS", under "Devise", unlike the full device string used elsewhere.
				var properties = new Dictionary<string, string>
				{
					{ "Devise", Device.RuntimePlatform },
					{ "Contrat", App.NUM_CONTRAT.ToString() }
				};
				Crashes.TrackError(ex, properties);
            }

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
        /// <summary>
        /// TMP_RELV_STATUT is checked first, and the codes 990, 991 and 992 take priority. Any
        /// other value falls through to a switch on STATUT_RELEVE. An unmatched STATUT_RELEVE sets
        /// nothing, so the banner stays in whatever state it had.
        /// </summary>
        void CheckForm()
        {
            switch (Relevelocal.TMP_RELV_STATUT)
            {
                case 990:
                    //******demande en attente de la validation
                    Console.WriteLine("IndexEnvoye");
                    InfoIsVisible = true;
                    SourceImageInfo = "hourglass.png";
                    MessageTitle = "Demande en cours de traitement";
                    MessageDesc = "Veuillez patienter";
                    ImageReleveInfoIsVisible = true;
					// The lambda reads Relevelocal each time the image asks for a stream and wraps
					// TMP_RELV_PHOTO in a new MemoryStream, so every load starts at position zero.
					GetImageSource = ImageSource.FromStream(() => new MemoryStream(Relevelocal.TMP_RELV_PHOTO));
                    OnPropertyChanged("GetImageSource");
                    SendAutoReleveInfoIsVisible = false;
                    OnPropertyChanged("SourceImageInfo");
                    OnPropertyChanged("MessageTitle");
                    OnPropertyChanged("MessageDesc");
                    break;
                case 991:
                    //quand la demande de relève a été approuvée
                    Console.WriteLine("IndexAccepte");
                    InfoIsVisible = true;
                    ImageReleveInfoIsVisible = true;
                    SendAutoReleveInfoIsVisible = false;
					GetImageSource = ImageSource.FromStream(() => new MemoryStream(Relevelocal.TMP_RELV_PHOTO));
                    OnPropertyChanged("GetImageSource");
                    SourceImageInfo = "success.png";
                    OnPropertyChanged("SourceImageInfo");
                    MessageTitle = "Relève du compteur validée sur index relevé";
                    OnPropertyChanged("MessageTitle");
                    MessageDesc = "Merci, cher(e) " + App.NOM;
                    OnPropertyChanged("MessageDesc");
                    break;
                case 992:
                    Console.WriteLine("IndexRejete");
                    InfoIsVisible = true;
                    SourceImageInfo = "message.png";
                    MessageTitle = "Votre demande a été rejetée";
                    // A rejection while the period is still ATTENTE asks for a new index and keeps
                    // the old photo visible. Otherwise the rejection comment from TMP_RELV_COMMENT
                    // is shown alone.
                    if (Relevelocal.STATUT_RELEVE == "ATTENTE")
                    {
                        MessageDesc = "Veuillez transmettre le relevé d'index de votre compteur!";
                        ImageReleveInfoIsVisible = true;
                        SendAutoReleveInfoIsVisible = true;
						GetImageSource = ImageSource.FromStream(() => new MemoryStream(Relevelocal.TMP_RELV_PHOTO));
                        OnPropertyChanged("GetImageSource");
                    }
                    else
                    {
                        MessageDesc = Relevelocal.TMP_RELV_COMMENT;
                        ImageReleveInfoIsVisible = false;
                        SendAutoReleveInfoIsVisible = false;
                    }
                    OnPropertyChanged("SourceImageInfo");
                    OnPropertyChanged("MessageTitle");
                    OnPropertyChanged("MessageDesc");

                    break;

                // Reached for every TMP_RELV_STATUT other than 990, 991 and 992, so the banner
                // then depends only on the reading period's STATUT_RELEVE.
                default:
                    switch (Relevelocal.STATUT_RELEVE)
                    {
                        case "ATTENTE":
                            Console.WriteLine("ENCOURS2");
                            InfoIsVisible = true;
                            ImageReleveInfoIsVisible = false;
                            SendAutoReleveInfoIsVisible = true;
                            SourceImageInfo = "message.png";
                            OnPropertyChanged("SourceImageInfo");
                            MessageTitle = "Cher(e) " + App.NOM;
                            // This second assignment replaces the greeting set on the line above,
                            // and only this text is notified.
                            MessageTitle = "C'est votre période de relève du compteur WELNETOR";
                            OnPropertyChanged("MessageTitle");
                            MessageDesc = "Veuillez transmettre le relevé d'index de votre compteur!";
                            OnPropertyChanged("MessageDesc");
                            break;
                        case "ENCOURS":
                            Console.WriteLine("ENCOURS2");
                            InfoIsVisible = true;
                            ImageReleveInfoIsVisible = false;
                            SendAutoReleveInfoIsVisible = true;
                            SourceImageInfo = "message.png";
                            OnPropertyChanged("SourceImageInfo");
                            MessageTitle = "C'est votre période de relève du compteur WELNETOR";
                            OnPropertyChanged("MessageTitle");
                            MessageDesc = "Vous pouvez relever votre propre index!";
                            OnPropertyChanged("MessageDesc");
                            break;
                        case "FACTURATION_ENCOURS":
                            Console.WriteLine("ENCOURS2");
                            InfoIsVisible = true;
                            SourceImageInfo = "hourglass.png";
                            MessageTitle = "Facturation en cours ";
                            MessageDesc = "Veuillez patienter";
                            ImageReleveInfoIsVisible = false;
                            SendAutoReleveInfoIsVisible = false;
                            OnPropertyChanged("SourceImageInfo");
                            OnPropertyChanged("MessageTitle");
                            OnPropertyChanged("MessageDesc");
                            break;
                        case "FACTURE_SANS_CONSO":
                            Console.WriteLine("FACTURE_SANS_CONSO");
                            InfoIsVisible = true;
                            SourceImageInfo = "excla.png";
                            if (Relevelocal.STATUT_RELEVE == "ATTENTE")
                            {
                                MessageTitle = "L'index de cet relève du compteur n'a pas changé.";
                                MessageDesc = "Veuillez transmettre le relevé d'index de votre compteur!";
                                ImageReleveInfoIsVisible = false;
                                SendAutoReleveInfoIsVisible = true;
                            }
                            else
                            {
                                MessageTitle = "Facture sans consommation.";
                                MessageDesc = "L'index du compteur n'a pas changé.";
                                ImageReleveInfoIsVisible = false;
                                SendAutoReleveInfoIsVisible = false;
                            }
                            OnPropertyChanged("SourceImageInfo");
                            OnPropertyChanged("MessageTitle");
                            OnPropertyChanged("MessageDesc");
                            break;
                        // MessageDesc is not assigned on this path unless the nested condition
                        // holds, so it keeps any earlier value, or null on a new instance.
                        case "FACTURE_AVEC_CONSO":
                            Console.WriteLine("FACTURE_AVEC_CONSO");
                            InfoIsVisible = true;
                            ImageReleveInfoIsVisible = false;
                            SendAutoReleveInfoIsVisible = false;
                            SourceImageInfo = "success.png";
                            OnPropertyChanged("SourceImageInfo");
                            MessageTitle = "Relève du compteur facturée";
                            OnPropertyChanged("MessageTitle");
                            if (Relevelocal.TMP_RELV_STATUT == 991)
                            {
                                MessageTitle = "Relève du compteur validée et facturée sur index relevé";
                                OnPropertyChanged("MessageTitle");
                                MessageDesc = "Merci, cher(e) " + App.NOM;
                                OnPropertyChanged("MessageDesc");
                            }
                            break;
                    }

                    break;
            }
        }

        /// <summary>
        /// Runs when LancerSimulationCommand executes. When offline it only alerts and leaves
        /// IsBusy untouched.
        /// </summary>
        async Task LancerSimulation()
        {

            if (NetworkCheck.IsInternet())
            {
                // IsBusy guards against a second tap starting a parallel request. The finally
                // block resets it on every path, including exceptions.
                if (IsBusy)
                    return;

                IsBusy = true;
                try
                {
                    // A new HttpClient per call, disposed with the response when the method leaves
                    // the try block. App.Token is sent as the raw Authorization value, with no
                    // scheme prefix added here.
                    using var client = new HttpClient();
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", App.Token);
                    // IndexAEntry is appended as typed, so a null or empty entry produces
                    // "&INDEX=" with no value, and the server decides how to answer.
                    using var response = await client.GetAsync(Constants.BaseApiAddress + "estimation?NUM_CONTRAT=" + App.NUM_CONTRAT + "&COMPTEUR=" + App.CODE_CPTEUR+"&INDEX="+IndexAEntry);

                    if (response.IsSuccessStatusCode)
                    {
                        var contentResult = await response.Content.ReadAsStringAsync();


                        // Expects a JSON object whose Data property is an array of Estimation. A
                        // missing Data property or a shape mismatch throws, and the catch block
                        // handles it.
                        dynamic data = JsonConvert.DeserializeObject<dynamic>(contentResult);
                        List<Estimation> estimations = data.Data.ToObject<List<Estimation>>();
                        FactPaieList.Clear();
                        foreach (var item in estimations)
                        {
                            // An empty MESSAGE means the index was accepted. A null MESSAGE makes
                            // Equals throw, which ends up in the catch block with an alert.
                            if (item.MESSAGE.Equals(""))
                            {
                                MsgErreur = "";
                                OnPropertyChanged("MsgErreur");

                                // Keeps the typed index in App so that later screens can read it.
                                App.IndexA = IndexAEntry;
                                 

                                // Each accepted item pushes its own modal photo page carrying the
                                // same Releve and index, and the loop waits for each push before
                                // moving on.
                                await Application.Current.MainPage.Navigation.PushModalAsync(new ReleverPhotoPage(new ReleverPhotoViewModel(Relevelocal, IndexAEntry)));

                            }
                            else
                            {
                                MsgErreur = item.MESSAGE;
                                OnPropertyChanged("MsgErreur");
                            }
                        }
                        // Set after any successful response, whether the items carried an error
                        // message or not.
                        StackLayoutVisible = true;
                    }
                    else
                    {
                        // Shows only the status code name, for example "Unauthorized" for 401. The
                        // response body is not read.
                        dialogs.Alert(response.StatusCode.ToString());
                        StackLayoutVisible = false;
                    }

                }
                catch (Exception ex)
                {
                    // The alert shows the exception text, the result areas are hidden, and the
                    // error is reported with the same device and contract properties as the
                    // constructor.
                    dialogs.Alert(ex.Message);
                    StackLayoutVisible = false;
                    ResultatEstimation_IsVisible = false;
					var properties = new Dictionary<string, string>
					{
						{ "Devise", DeviceInfo.Name.ToString()+","+DeviceInfo.Platform.ToString()+ "," + DeviceInfo.VersionString.ToString() +","+DeviceInfo.Manufacturer.ToString()+","+ DeviceInfo.Model.ToString()},
						{ "Contrat", App.NUM_CONTRAT.ToString() }
					};
					Crashes.TrackError(ex, properties);
                   
                }
                finally
                {
                    IsBusy = false;
                }
            }
            else
            {
                // The offline alert's button text invites a retry, but closing it does nothing
                // else; the user has to trigger the command again.
                dialogs.Alert("Vérifiez votre connexion Internet et réessayer ", "Absence de connexion internet", "ESSAYER DE NOUVEAU");
            }



        }
    }
}
