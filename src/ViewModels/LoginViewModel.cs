/*
 * Signs a user in through ApiServices and exposes app name, package, version and build for the
 * login page. It also provides commands that open the registration and password-reset pages in the
 * browser and open NdossierPage modally. LoginCommand checks the connection and calls LoginAsync,
 * then loads the contracts for App.IdClient and the home-page message before asking App to present
 * the main page. IsNotConnected is switched to "false" while a login runs and back to "true" when
 * it ends, and failures show an alert and are reported to App Center Crashes.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;

using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Essentials;
using quadetor.Models;
using quadetor.Services;
using System.Collections.Generic;
using Acr.UserDialogs;

namespace quadetor.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {

        /// <summary>
        /// Passed to LoginAsync exactly as bound, with no trimming or empty check here.
        /// </summary>
        public string Username { get; set; }
        public string Password { get; set; }
        public ICommand CreateCommand { get; set; }

        public ICommand ReinitialiserCommand { get; set; }

        public string AppName { get; set; }
        public string PackageName { get; set; }
        public string Version { get; set; }
        public string Build { get; set; }

        /// <summary>
        /// A string holding "true" or "false", not a bool.
        /// </summary>
        public string IsNotConnected { get; set; }

      /// <summary>
      /// Shared by LoginCommand for login, contract loading and the message fetch.
      /// </summary>
      private readonly quadetor.Services.ApiServices _apiServices = new quadetor.Services.ApiServices();
       
      IUserDialogs instance = UserDialogs.Instance;

        /// <summary>
        /// App info is read once here; the notifications let bindings pick it up.
        /// </summary>
        public LoginViewModel()
        {
            IsNotConnected = "true" ;
            OnPropertyChanged("IsNotConnected");

            AppName = AppInfo.Name;
            OnPropertyChanged("AppName");

            PackageName = AppInfo.PackageName;
            OnPropertyChanged("PackageName");

            Version = AppInfo.VersionString;
            OnPropertyChanged("Version");

            Build = AppInfo.BuildString;
            OnPropertyChanged("Build");

            // CreateCommand opens the registration page and ReinitialiserCommand the
            // password-reset page.
            CreateCommand = new Command(OpenUrl);

            ReinitialiserCommand = new Command(ReinitialiserOpenUrl);
        }

        /// <summary>
        /// Each read returns a new Command, so the only guard against overlapping logins is the
        /// shared IsBusy flag.
        /// </summary>
        public ICommand LoginCommand
        {
            get
            {
                return new Command(async () =>
                {
                    
                        // Returns before IsNotConnected changes, so a repeated tap leaves the
                        // running login's state alone.
                        if (IsBusy)
                        return;

                        IsBusy = true;
                        IsNotConnected = "false";
                        OnPropertyChanged("IsNotConnected");

                        try
                    {

                        if (NetworkCheck.IsInternet())
                        {
                            // On false the code falls through to the credentials alert; on true
                            // the contracts and the message are fetched in that order before the
                            // main page is presented.
                            if (await _apiServices.LoginAsync(Username, Password))
                            {

                            // Get All contrats 
                            await _apiServices.GetAllContratsAsync(App.IdClient);

                            //   Get Message For home page
                            App.MsgHtml =  await _apiServices.GetMsgView();

                            ((App)Xamarin.Forms.Application.Current).PresentPageMain();
                                
                            // The finally block still runs, resetting IsBusy and IsNotConnected
                            // after the main page is requested.
                            return;

                            }

                            IsBusy = false;
                            instance.Alert("Erreur de login ou mot de passe incorrect", "Acces Voltia Mobile impossible: ", null);

                        }
                        else
                        {
                            // The offline alert is awaited, unlike the credentials alert.
                            IsBusy = false;
                            await instance.AlertAsync("Vérifiez votre connexion Internet et réessayer ", "Absence de connexion internet", "ESSAYER DE NOUVEAU");
                        }

                    }
                    catch (Exception ex)
                    {
                        // Any exception from login, the follow-up fetches or the page change ends
                        // here with a generic alert.
                        IsBusy = false;
                        IsNotConnected = "true";
                        OnPropertyChanged("IsNotConnected");
                        instance.Alert("Un problème est survenue", "Acces Voltia Mobile impossible: ", null);
                   

                        // Same Devise and Contrat properties as the other view models' crash
                        // reports.
                        var properties = new Dictionary<string, string> {
                                {
                                    "Devise",
                                    DeviceInfo.Name.ToString() + ',' + DeviceInfo.Platform.ToString() + ','
                                    + DeviceInfo.VersionString.ToString() + ','
                                    + DeviceInfo.Manufacturer.ToString() + ',' + DeviceInfo.Model.ToString()
                                },
                                {
                                    "Contrat",
                                    App.NUM_CONTRAT.ToString()
                                }
                            };

                        Crashes.TrackError(ex, properties);

                    }
                        finally
                        {
                            
                            IsBusy = false;
                            IsNotConnected = "true";
                            OnPropertyChanged("IsNotConnected");
                        }               

               
               });
            }
        }

        /// <summary>
        /// Opens NdossierPage modally over the current main page when online. It does not use
        /// IsBusy, and failures alert and are reported like a failed login.
        /// </summary>
        public ICommand SuiviCommand
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {

                        if (NetworkCheck.IsInternet())
                        {
                            await Application.Current.MainPage.Navigation.PushModalAsync(new Views.NdossierPage());
                        }
                        else
                        {
                            await instance.AlertAsync("Vérifiez votre connexion Internet et réessayer ", "Absence de connexion internet", "ESSAYER DE NOUVEAU");
                        }

                    }
                    catch (Exception ex)
                    {
                        instance.Alert("Un problème est survenue", "Acces Voltia Mobile impossible: ", null);
                     

                     var properties = new Dictionary<string, string> {
                 {"Devise", DeviceInfo.Name.ToString()+','+DeviceInfo.Platform.ToString()+','+ DeviceInfo.VersionString.ToString()+ ','+ DeviceInfo.Manufacturer.ToString()+ ','+ DeviceInfo.Model.ToString()},
                 {"Contrat", App.NUM_CONTRAT.ToString()}};

                Crashes.TrackError(ex, properties);

                      
                    }
                });
            }
        }


        /// <summary>
        /// The browser task is not awaited, so failures opening it are not observed here.
        /// </summary>
        public void OpenUrl()
        {

            // With no connection only the alert shows and no browser is opened.
            if (NetworkCheck.IsInternet())
            {
                // Bound to CreateCommand; opens in the system-preferred browser.
                Browser.OpenAsync("https://www.voltia.example/compte_en_ligne/Inscription.aspx", BrowserLaunchMode.SystemPreferred);
            }
            else
            {
                instance.Alert("Vérifiez votre connexion Internet et réessayer ", "Absence de connexion internet","ESSAYER DE NOUVEAU");
            }
        }

        /// <summary>
        /// Same pattern as OpenUrl, for the password-reset page.
        /// </summary>
        public void ReinitialiserOpenUrl()
        {

            if (NetworkCheck.IsInternet())
            {
                // Bound to ReinitialiserCommand in the constructor.
                Browser.OpenAsync("https://www.voltia.example/compte_en_ligne/resetpassword.aspx", BrowserLaunchMode.SystemPreferred);
            }
            else
            {
                instance.Alert("Vérifiez votre connexion Internet et réessayer ", "Absence de connexion internet", "ESSAYER DE NOUVEAU");
            }
        }



    }
}
