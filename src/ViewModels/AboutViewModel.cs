/*
 * Exposes the app's name, package name, version and build, read once from Xamarin.Essentials
 * AppInfo at construction, plus a command that opens the product website through Device.OpenUri.
 */
using System;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace quadetor.ViewModels
{
    public class AboutViewModel : BaseViewModel
    {
        public string AppName { get; set; }
        public string PackageName { get; set; }
        public string Version { get; set; }
        public string Build { get; set; }
        public string IsNotConnected { get; set; }

        public AboutViewModel()
        {

            IsNotConnected = "true";
            // These auto-properties raise no change notification themselves, so each assignment is
            // followed by OnPropertyChanged with the matching name.
            OnPropertyChanged("IsNotConnected");
            AppName = AppInfo.Name;
            OnPropertyChanged("AppName");
            PackageName = AppInfo.PackageName;
            OnPropertyChanged("PackageName");
            Version = AppInfo.VersionString;
            OnPropertyChanged("Version");
            Build = AppInfo.BuildString;
            OnPropertyChanged("Build");


            OpenWebCommand = new Command(() => Device.OpenUri(new Uri("https://www.utility.example")));
        }

        public ICommand OpenWebCommand { get; }
    }
}
