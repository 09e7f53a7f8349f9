/*
 * Builds the side menu's entries, shows them in ListViewMenu and turns each selection into an
 * action. Picking the sign-out entry clears the login and client fields held on App and in the
 * persisted application properties, saves them, then shows the main page via App. Any other
 * entry's enum value is passed as an int to the current MainPage's NavigateFromMenu.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using quadetor.Models;

namespace quadetor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        /// <summary>
        /// Looked up on each use, so it follows whatever page is currently set as the application's
        /// main page.
        /// </summary>
        MainPage RootPage { get => Application.Current.MainPage as MainPage; }
        List<HomeMenuItem> menuItems;
        public MenuPage()
        {
            InitializeComponent();

            menuItems = new List<HomeMenuItem>
            {
                new HomeMenuItem {Id = MenuItemType.HomeTabbed, Icon = "home", Title="Accueil" },
                new HomeMenuItem {Id = MenuItemType.Contrats, Title="Mes contrats" },
                new HomeMenuItem {Id = MenuItemType.ContactsWelnetor, Icon = "welnetor", Title="Contact WELNETOR" },
                new HomeMenuItem {Id = MenuItemType.Profile, Icon = "user", Title="Profile" },
                 new HomeMenuItem {Id = MenuItemType.About, Icon = "excla", Title="A Propos" },
                  new HomeMenuItem {Id = MenuItemType.Deconnexion, Icon = "signout", Title="Déconnexion" }

            };

            ListViewMenu.ItemsSource = menuItems;
            // The first entry is preselected before the handler is attached, so this initial
            // selection does not start any navigation.
            ListViewMenu.SelectedItem = menuItems[0];
            ListViewMenu.ItemSelected += async (sender, e) =>
            {
                // SelectedItem can come through as null when the selection is cleared; nothing
                // should happen then.
                if (e.SelectedItem == null)
                    return;

                var id = (int)((HomeMenuItem)e.SelectedItem).Id;
                // Deconnexion signs out locally instead of going through NavigateFromMenu.
                if(id == (int)MenuItemType.Deconnexion)
                {
                    App.IsLoggedIn = false;
                    App.Adresse = null;
                    App.IdClient = 0;
                    App.NomClient = null;
                    App.Token = null;
                    App.NUM_CONTRAT = 0;
                    Application.Current.Properties["IsLoggedIn"] = "false";
                    Application.Current.Properties["Adresse "] = null;
                    Application.Current.Properties["TEL "] = null;
                    Application.Current.Properties["EMAIL "] = null;
                    Application.Current.Properties["IdClient "] = 0;
                    Application.Current.Properties["NomClient "] = null;
                    Application.Current.Properties["Token "] = null;
                    // Writes the cleared properties to storage so the signed-out values are still
                    // there after the app restarts.
                    await Application.Current.SavePropertiesAsync();
                    ((App)Application.Current).PresentPageMain();         
                }
                else
                {
                    await RootPage.NavigateFromMenu(id);
                }
                
            };
        }
    }
}
