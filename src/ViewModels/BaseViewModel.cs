/*
 * Base of the view models: a busy flag and a title that raise PropertyChanged on each set, and the
 * item data store resolved through DependencyService.
 */
using System.ComponentModel;
using Xamarin.Forms;

using quadetor.Models;
using quadetor.Services;

namespace quadetor.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Looked up on every read, so it follows whichever IDataStore&lt;Item&gt; is registered at
        /// that moment.
        /// </summary>
        public IDataStore<Item> DataStore => DependencyService.Get<IDataStore<Item>>();

        bool isBusy = false;
        public bool IsBusy
        {
            get { return isBusy; }
            set { isBusy = value; OnPropertyChanged("IsBusy"); }
        }

        string title = string.Empty;
        public string Title
        {
            get { return title; }
            set { title = value; OnPropertyChanged("Title"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
