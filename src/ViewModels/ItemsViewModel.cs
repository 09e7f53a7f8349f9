/*
 * Fills Items from DataStore for the dashboard page when LoadItemsCommand runs. IsBusy stops
 * overlapping loads, and an error shows an alert and is passed to the app's TrackError.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using Xamarin.Forms;

using quadetor.Models;
using quadetor.Views;

namespace quadetor.ViewModels
{
    public class ItemsViewModel : BaseViewModel
    {
        public ObservableCollection<Item> Items { get; set; }
        public Command LoadItemsCommand { get; set; }

        public ItemsViewModel()
        {
            Title = "Tableau de bord";
            Items = new ObservableCollection<Item>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());
        }

        async Task ExecuteLoadItemsCommand()
        {

            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // Clearing first means a failed fetch leaves the list empty, not stale.
                Items.Clear();
                var items = await DataStore.GetItemsAsync(true);
                foreach (var item in items)
                {
                    Items.Add(item);
                }
            }
            catch (Exception ex)
            {
                Acr.UserDialogs.UserDialogs.Instance.Alert("Oups une erreur s'est produite. veuillez réessayer plus tard !");
                ((App)Application.Current).TrackError(ex);
            }
            finally
            {
                // Runs on success and on failure, so the command can be run again.
                IsBusy = false;
            }
        }
    }
}
