/*
 * Covers the session life cycle: the login page on a first start, sign-in checks, and the session
 * written to Properties.json in the device home and read back on a restart. It also covers
 * contract selection, which sets the App-wide contract fields, the new-version alert and sign-out.
 * The tests read static App fields and Application properties directly, so each assertion relies
 * on the sign-in and pick commands that test itself has run.
 */
using Plugin.Connectivity;
using quadetor.Services;
using quadetor.ViewModels;
using quadetor.Views;
using Xamarin.Forms;
using Xunit;

namespace quadetor.Tests
{
    /// <summary>
    /// Sign-in, the stored session, picking a contract and sign-out.
    /// </summary>
    public class SessionTests
    {
        [Fact]
        public void StartWithNothingStoredShowsTheLoginPage()
        {
            using var device = new Device();

            Assert.IsType<LoginPage>(device.Phone.App.MainPage);
            // A first start shows an empty identifier field and the app's version line.
            Assert.Contains("[Identifiant: ]", device.Text);
            Assert.Contains("Version 1.0.0 | Build 1", device.Text);
        }

        [Fact]
        public void SignInStoresTheSessionAndSendsToTheContracts()
        {
            using var device = new Device();

            device.SignIn("amina", "amina2026");

            Assert.IsType<MainPage>(device.Phone.App.MainPage);
            Assert.Contains("== Mes contrats ==", device.Text);
            Assert.Equal(1001, App.IdClient);
            // The stored properties hold the sign-in flag as the string true, along with the
            // client name.
            var stored = File.ReadAllText(Path.Combine(device.Home, "Properties.json"));
            Assert.Contains("\"IsLoggedIn\":\"true\"", stored);
            Assert.Contains("\"NomClient \":\"Amina Hassan Ali\"", stored);
        }

        [Fact]
        public void SignInWithAWrongPairOrAnEmptyFieldIsRefused()
        {
            using var device = new Device();

            Assert.Contains("Erreur de login ou mot de passe incorrect", device.SignIn("amina", "wrong"));
            // Clearing the password and tapping CONNEXION gives the same refusal as a wrong pair.
            device.Do("type Mot de passe = ");
            Assert.Contains("Erreur de login ou mot de passe incorrect", device.Do("tap CONNEXION"));
            Assert.IsType<LoginPage>(device.Phone.App.MainPage);
            Assert.False(App.IsLoggedIn);
        }

        [Fact]
        public void SignInWithoutNetworkTellsSo()
        {
            using var device = new Device();
            // Connectivity is switched off before sign-in, so sign-in stops at the connectivity
            // alert and the login page stays.
            CrossConnectivity.Current.SwitchedOff = true;

            Assert.Contains("alert: Absence de connexion internet", device.SignIn("amina", "amina2026"));
            Assert.IsType<LoginPage>(device.Phone.App.MainPage);
        }

        [Fact]
        public void TheSessionIsRestoredAtTheNextStart()
        {
            using var device = new Device();
            device.SignIn("omar", "omar2026");

            // Start runs the app again on the same device, so the main page and the client fields
            // must come back from what the first sign-in stored.
            device.Start();

            Assert.IsType<MainPage>(device.Phone.App.MainPage);
            Assert.Equal("Omar Youssouf Said", App.NomClient);
            Assert.Equal(1002, App.IdClient);
        }

        [Fact]
        public void ASingleContractOpensTheHomeTabsOnIt()
        {
            using var device = new Device();

            device.SignIn("omar", "omar2026");

            // With a single contract, the contracts list is skipped. The contract number and
            // balance are set, and the home tabs open with the readings tab marked.
            Assert.Equal(50021, App.NUM_CONTRAT);
            Assert.Equal(5000, App.SOLDE);
            Assert.Contains("tabs: Accueil | Simulation | Portefeuille | Suivi Conso | [Ma relève]", device.Text);
            Assert.Contains("Omar Youssouf Said", device.Text);
        }

        [Fact]
        public void SeveralContractsAreListedAndThePickedOneBecomesCurrent()
        {
            using var device = new Device();
            device.SignIn("amina", "amina2026");

            var contracts = ((ContratsViewModel)device.Page<ContratsPage>().BindingContext).ContratsList;
            // The two contracts get different icons and background colours, compared in list
            // order.
            Assert.Equal(new[] { "search.png", "excla.png" }, contracts.Select(c => c.IMAGE));
            Assert.Equal(new[] { "#FFF", "#e6e6e6" }, contracts.Select(c => c.COULEUR));

            device.Do("pick 2");

            // Picking the second row makes that contract current, including its tariff category.
            Assert.Equal(50012, App.NUM_CONTRAT);
            Assert.Equal("PROFESSIONNEL", App.TARIF);
            Assert.Contains("Ma relève - Contrat N° 50012", device.Text);
        }

        [Fact]
        public void OnlyAnOlderAppIsToldOfTheNewVersion()
        {
            using var device = new Device();

            // Signing in with the current version raises no update alert. Asking GetVersion about
            // an older version number does raise it, naming the latest version.
            Assert.DoesNotContain("Nouvelle version", device.SignIn("amina", "amina2026"));
            var text = device.Run(async () => await new ApiServices().GetVersion("0.9.2"));

            Assert.Contains("> alert: Nouvelle version | Une nouvelle version (1.0.0) de l'application est disponible.", text);
        }

        [Fact]
        public void AContractCanBePickedAgainAfterLeavingTheContractsPage()
        {
            using var device = new Device();
            device.SignIn("amina", "amina2026");
            // Going to Profile and back to the contracts list must still let a pick set the
            // current contract.
            device.Do("menu Profile");
            device.Do("menu Mes contrats");

            device.Do("pick 1");

            Assert.Equal(50011, App.NUM_CONTRAT);
        }

        [Fact]
        public void AClientWithoutContractIsToldAndSignedOut()
        {
            using var device = new Device();

            device.SignIn("fatouma", "fatouma2026");

            // A client with no contract is told so, sent back to the login page and stored as
            // signed out.
            Assert.Contains("Aucun contrat trouvé", device.Text);
            Assert.IsType<LoginPage>(device.Phone.App.MainPage);
            Assert.Equal("false", Application.Current.Properties["IsLoggedIn"]);
        }

        [Fact]
        public void SignOutClearsTheSessionForTheNextClientAndAfterARestart()
        {
            using var device = new Device();
            device.SignIn("amina", "amina2026");
            device.Do("pick 2");

            device.Do("menu Déconnexion");

            Assert.IsType<LoginPage>(device.Phone.App.MainPage);
            // Sign-out returns to the login page and clears the token.
            Assert.Null(App.Token);
            // The sign-ins that follow must not inherit the first client's contract or name.
            Assert.Contains("Aucun contrat trouvé", device.SignIn("fatouma", "fatouma2026"));
            Assert.IsType<LoginPage>(device.Phone.App.MainPage);
            Assert.Contains("Contrat N° 50021", device.SignIn("omar", "omar2026"));
            Assert.DoesNotContain("Amina", device.Text);
            device.Do("menu Déconnexion");
            // After a second sign-out, a restart must find no stored session.
            device.Start();
            Assert.IsType<LoginPage>(device.Phone.App.MainPage);
        }
    }
}
