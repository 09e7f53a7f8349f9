/*
 * Hosts a master-detail shell whose detail area shows one cached NavigationPage per menu item id.
 * The constructor seeds the cache with the home tabbed page and displays it. NavigateFromMenu
 * builds a page on its first request, swaps it into the detail area and closes the menu. LogoutBtn
 * clears the session held on App and in the persisted properties, then hands control back to App.
 */
using quadetor.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace quadetor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainPage : MasterDetailPage
	{
		/// <summary>
		/// Keyed by the integer value of MenuItemType, so a page and its navigation stack are
		/// reused on every later visit.
		/// </summary>
		Dictionary<int, NavigationPage> MenuPages = new Dictionary<int, NavigationPage>();

		public MainPage()
		{
			InitializeComponent();

			MasterBehavior = MasterBehavior.SplitOnPortrait;

			MenuPages.Add((int)MenuItemType.HomeTabbed, new NavigationPage(new HomeTabbedPage()));
			
			Detail = MenuPages[(int)MenuItemType.HomeTabbed];

			IsPresented = false;
        }

        public async Task NavigateFromMenu(int id)
		{
            // Pages are built only on a first request for an id.
            if (!MenuPages.ContainsKey(id))
            {
                switch (id)
                {
                    case (int)MenuItemType.HomeTabbed:
                        MenuPages.Add(id, new NavigationPage(new HomeTabbedPage()));
                        break;
                    case (int)MenuItemType.Contrats:
                        MenuPages.Add(id, new NavigationPage(new ContratsPage()));
                        break;
                    case (int)MenuItemType.Profile:
                        MenuPages.Add(id, new NavigationPage(new ProfilePage()));
                        break;
                    case (int)MenuItemType.ContactsWelnetor:
                        MenuPages.Add(id, new NavigationPage(new ContactsWelnetorPage()));
                        break;
                    case (int)MenuItemType.About:
                        MenuPages.Add(id, new NavigationPage(new AboutPage()));
                        break;
                    case (int)MenuItemType.Login:
                        MenuPages.Add(id, new NavigationPage(new LoginPage()));
                        break;

                    // Any id without a case, for example an unknown integer, maps to DasboardPage
                    // and is cached under that id.
                    default:
                        MenuPages.Add(id, new NavigationPage(new DasboardPage()));
                        break;
                }

            }

            var newPage = MenuPages[id];

            // Compares page references, so choosing the page already shown leaves the menu state
            // unchanged.
            if (newPage != null && Detail != newPage)
            {
                Detail = newPage;

                if (Device.RuntimePlatform == Device.Android)
                {
                    // On Android the menu is closed only after a 100 ms wait following the detail
                    // swap.
                    await Task.Delay(100);
                }

                IsPresented = false;
            }
        }

        async void LogoutBtn(object sender, EventArgs e)
        {
            // The in-memory session fields are reset first, then the stored properties, which are
            // written to storage before App is asked to present its main page.
            App.IsLoggedIn = false;
            App.Adresse = null;
            App.IdClient = 0;
            App.NomClient = null;
            App.Token = null;

            Application.Current.Properties["IsLoggedIn"] = "false";

            Application.Current.Properties["Adresse "] = null;
            Application.Current.Properties["TEL "] = null;
            Application.Current.Properties["EMAIL "] = null;
            Application.Current.Properties["IdClient "] = 0;
            Application.Current.Properties["NomClient "] = null;
            Application.Current.Properties["Token "] = null;

            await Application.Current.SavePropertiesAsync();

            var app = Application.Current as App;
            app.PresentPageMain();

        }
    }
}
