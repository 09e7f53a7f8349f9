/*
 * Covers the screens outside the home tabs and the readings. These are request tracking from the
 * login page, the sign-up and password reset links, profile, contacts, about, the dashboard list,
 * the item list, error reporting, the web view page and the local SQLite database. Most tests
 * drive a fresh Device with text commands and check the screen text. Some call page or app members
 * directly through Run, which returns the text they produce.
 */
using Plugin.Connectivity;
using quadetor.ViewModels;
using quadetor.Views;
using SQLite;
using Xamarin.Forms;
using Xunit;

namespace quadetor.Tests
{
    /// <summary>
    /// Request tracking, sign-up and reset, profile, contacts, about, dashboard, items, error reports
    /// and the local database.
    /// </summary>
    public class OtherScreensTests
    {
        [Fact]
        public void ARequestIsTrackedByItsNumber()
        {
            // Request tracking is reached from the login page without signing in.
            using var device = new Device();
            device.Do("tap Suivi de demande");
            device.Do("type Votre N°dossier = 24001");

            var text = device.Do("tap sdossiersearch.png");
            Assert.Contains("Ibrahim Ahmed Farah", text);
            Assert.Contains("Balbala, Cité Hodan  Support proche :Poteau P-118", text);
            Assert.Contains("EN COURS", text);
            Assert.Contains("Votre branchement est programmé, un technicien vous contactera.", text);

            // An unknown file number raises an alert, and none of the previous result may stay on
            // screen.
            device.Do("type Votre N°dossier = 99999");
            text = device.Do("tap sdossiersearch.png");
            Assert.Contains("> alert: Dossier introuvable | Aucune demande ne porte le N° de dossier 99999", text);
            Assert.DoesNotContain("Ibrahim", text);

            // With connectivity off, the same search stops at the connectivity alert.
            CrossConnectivity.Current.SwitchedOff = true;
            Assert.Contains("> alert: Absence de connexion internet", device.Do("tap sdossiersearch.png"));

            // QUITTER must leave exactly one page on screen, and it must be the login page; Single
            // throws if there are more.
            device.Do("tap QUITTER");
            Assert.IsType<LoginPage>(device.Phone.OnScreen().Single());
        }

        [Fact]
        public void SignUpAndResetOpenTheirPagesWhenOnline()
        {
            using var device = new Device();

            Assert.Contains("> open: https://www.voltia.example/compte_en_ligne/Inscription.aspx", device.Do("tap Créer un compte"));
            Assert.Contains("> open: https://www.voltia.example/compte_en_ligne/resetpassword.aspx", device.Do("tap Mot de passe oublié"));
            // Offline, the link is replaced by the connectivity alert and nothing is opened.
            CrossConnectivity.Current.SwitchedOff = true;
            var text = device.Do("tap Créer un compte");
            Assert.Contains("> alert: Absence de connexion internet", text);
            Assert.DoesNotContain("> open:", text);
        }

        [Fact]
        public void ProfileShowsTheSignedInClient()
        {
            using var device = new Device();
            device.SignIn("omar", "omar2026");

            var text = device.Do("menu Profile");

            Assert.Contains("N° client : 1002", text);
            Assert.Contains("Adresse : Cité Arhiba, Djibouti", text);
            Assert.Contains("Téléphone : +253 77 00 00 02", text);
            Assert.Contains("E-mail : omar@example.dj", text);
        }

        [Fact]
        public void AContactNumberIsCalled()
        {
            using var device = new Device();
            device.SignIn("omar", "omar2026");
            device.Do("menu Contact WELNETOR");

            Assert.Contains("> call: +25320000006", device.Do("tap 20 000006"));
        }

        [Fact]
        public void AboutShowsTheAppsVersion()
        {
            using var device = new Device();
            device.SignIn("omar", "omar2026");

            var text = device.Do("menu A Propos");

            Assert.Contains("WELNETOR Mobile", text);
            Assert.Contains("Version  1.0.0 | Build  1", text);
        }

        [Fact]
        public void TheDashboardListsTheContractsAndOpensOne()
        {
            using var device = new Device();
            device.SignIn("amina", "amina2026");
            // The dashboard is opened by calling the main page's menu handler with an index, not
            // through a menu command.
            var main = (MainPage)device.Phone.App.MainPage;

            var text = device.Run(() => main.NavigateFromMenu(7));
            Assert.Contains("2. Contrat N°: 50012 | Adresse: Boulevard de la République, Djibouti", text);

            text = device.Do("pick 2");
            // Picking a contract on the dashboard pushes the item detail page, which shows the
            // contract's number and meter.
            Assert.NotNull(device.Page<ItemDetailPage>());
            Assert.Contains("Contrat N° 50012", text);
            Assert.Contains("Compteur : CPT-50012", text);
        }

        [Fact]
        public void ItemsComeFromTheDataStoreAppRegisters()
        {
            using var device = new Device();
            // The view model is built while the device is live, so it finds the data store the app
            // registered. Assert.Equal on the sequences also checks the order of the three items.
            var items = new ItemsViewModel();

            device.Run(() => items.LoadItemsCommand.Execute(null));

            Assert.Equal(new[] { "Factures", "Relevés", "Consommation" }, items.Items.Select(i => i.Text));
        }

        [Fact]
        public void ErrorsAreReportedAndWebViewPageOpensItsAddress()
        {
            using var device = new Device();
            var errors = new StringWriter();
            var before = Console.Error;
            // Standard error is swapped for a writer to capture the report, then put back in
            // finally. This way a throwing TrackError does not leave later output redirected.
            Console.SetError(errors);
            try
            {
                device.Phone.App.TrackError(new InvalidOperationException("boom"));
            }
            finally
            {
                Console.SetError(before);
            }
            Assert.Contains("error report: InvalidOperationException: boom", errors.ToString());
            // No contract has been picked on this fresh device, so the report carries a contract
            // of zero.
            Assert.Contains("Contrat=0", errors.ToString());

            // Constructing a WebViewPage is enough to open its address.
            Assert.Contains("> open: https://www.billing.example/tmp_files/700101.pdf",
                device.Run(() => new WebViewPage(new Uri("https://www.billing.example/tmp_files/700101.pdf"))));
        }

        [Fact]
        public void TheLocalDatabaseHasItsTables()
        {
            using var device = new Device();

            Assert.NotNull(App.LoginDatabase);
            Assert.NotNull(App.TokenDatabase);

            // The database file lives in the device home. SQLite's table info lists a table's
            // columns, so a non-empty result means the table exists.
            using var database = new SQLiteConnection(Path.Combine(device.Home, "quadetor.db3"));
            Assert.NotEmpty(database.GetTableInfo("Login"));
            Assert.NotEmpty(database.GetTableInfo("Token"));
        }
    }
}
