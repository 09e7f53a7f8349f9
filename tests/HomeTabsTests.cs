/*
 * Drives the four home tabs of a picked contract through the Device harness. Each test signs in,
 * picks a contract row and switches tabs with text commands. It then checks the screen text, the
 * chart HTML held by the page's view model, and the open, toast and alert lines the harness
 * records. Two of the tests also turn the network off to check that tabs already loaded raise no
 * connectivity alert.
 */
using quadetor.ViewModels;
using quadetor.Views;
using Xunit;

namespace quadetor.Tests
{
    /// <summary>
    /// Accueil, Simulation, Portefeuille and Suivi Conso on the current contract.
    /// </summary>
    public class HomeTabsTests
    {
        /// <summary>
        /// Signs in the client who has several contracts and picks the given 1-based row on the
        /// contracts list, so the tabs open on that contract. The caller owns the returned device
        /// and disposes it.
        /// </summary>
        static Device OnContract(int row)
        {
            var device = new Device();
            device.SignIn("amina", "amina2026");
            device.Do("pick " + row);
            return device;
        }

        [Fact]
        public void AccueilShowsTheContractItsMovementsAndTheChart()
        {
            using var device = OnContract(1);

            var text = device.Do("tab Accueil");

            Assert.Contains("Categ. Tarif : DOMESTIQUE", text);
            Assert.Contains("15/01/2027", text);
            Assert.Contains("1. FACTURE ENERGIE PERIODIQUE | N°: 700101 | Emis le 10/11/2026 | Montant :   13 500 (FDJ)", text);
            Assert.Contains("2. ENCAISSEMENT | N°: 700102 | Encaissé le 20/11/2026 | Montant :   10 000 (FDJ)", text);
            Assert.Contains("3. REGULARISATION | N°: 700103 | Date 01/10/2026 | Montant :   1 500 (FDJ)", text);
            // The chart is read from ReportHtml, not from the screen text. Each series is one year
            // with a list of values, and the comma before the closing bracket is part of the
            // expected format.
            var chart = ((ImpayesViewModel)device.Page<ImpayesPage>().BindingContext).ReportHtml;
            Assert.Contains("{ name: '2025' ,data: [240,250, ] }", chart);
            Assert.Contains("{ name: '2026' ,data: [120,350,0,0,0,370,280,300, ] }", chart);
            Assert.Contains("categories: ['Avr' ,'Mai' ,'Juin' ,", chart);
            // Picking the first movement opens its bill as a PDF named after the movement's
            // number.
            Assert.Contains("> open: https://www.billing.example/tmp_files/700101.pdf", device.Do("pick 1"));

            // Leaving the tab and coming back while offline must keep the movements already shown
            // and raise no connectivity alert.
            device.Do("network off");
            device.Do("tab Simulation");
            text = device.Do("tab Accueil");
            Assert.Contains("1. FACTURE ENERGIE PERIODIQUE | N°: 700101", text);
            Assert.DoesNotContain("Absence de connexion internet", text);
        }

        [Fact]
        public void SimulationEstimatesAnAcceptedIndexAndGivesTheReasonForARefusedOne()
        {
            using var device = OnContract(1);
            device.Do("tab Simulation");

            // With 12600 typed, the estimate is 150 kWh, which puts the previous index at 12450.
            // An amount of 6750 for 150 kWh works out at 45 per kWh.
            device.Do("type INDEX COMPTEUR = 12600");
            var text = device.Do("tap SIMULER");
            Assert.Contains("Consommation : 150 (kWh)", text);
            Assert.Contains("Montant Estimé : 6750 (DJF)", text);

            // An empty index is refused with a message, and no estimate line is drawn.
            device.Do("type INDEX COMPTEUR = ");
            text = device.Do("tap SIMULER");
            Assert.Contains("L'index saisi n'est pas un nombre.", text);
            Assert.DoesNotContain("Montant Estimé", text);
        }

        [Fact]
        public void PortefeuilleOpensABillsPdfAndRefusesAPayment()
        {
            using var device = OnContract(1);
            device.Do("tab Portefeuille");

            Assert.Contains("> open: https://www.portal.example/tmp_files/700101.pdf", device.Do("pick 1"));
            // The PDF link is also fetched from the harness server, to check that the bytes start
            // with the PDF header.
            var pdf = new HttpClient().GetByteArrayAsync(device.Address + "/tmp_files/700101.pdf").Result;
            Assert.StartsWith("%PDF-1.4", System.Text.Encoding.ASCII.GetString(pdf));

            // The second bill cannot be printed, and this shows as a toast rather than an open
            // line.
            Assert.Contains("> toast: Impossible d'imprimer ce document !", device.Do("pick 2"));
        }

        [Fact]
        public void SuiviConsoShowsTheHeaderAndTheChart()
        {
            using var device = OnContract(2);

            var text = device.Do("tab Suivi Conso");

            Assert.Contains("CPT-50012", text);
            Assert.Contains("[web page]", text);
            // The consumption page is bound to the same view model type as the home tab, so its
            // chart is read the same way.
            var chart = ((ImpayesViewModel)device.Page<SuiviConsoPage>().BindingContext).ReportHtml;
            Assert.Contains("{ name: '2026' ,data: [400, ] }", chart);

            device.Do("network off");
            device.Do("tab Simulation");
            Assert.DoesNotContain("Absence de connexion internet", device.Do("tab Suivi Conso"));
        }

        [Fact]
        public void DownloadFileLandsInTheDataFolder()
        {
            using var device = OnContract(1);
            device.Do("tab Portefeuille");
            device.Do("pick 1");
            var page = device.Page<PortefeuillePage>();

            // DownloadFile is called directly through Run, which returns the screen text produced
            // meanwhile. The file must land in the Downloads folder under the device home, and the
            // page must no longer report it as downloading.
            var text = device.Run(() => page.DownloadFile(device.Address + "/tmp_files/700101.pdf"));

            Assert.True(File.Exists(Path.Combine(device.Home, "Downloads", "700101.pdf")));
            Assert.Contains("> alert: Status | Arquivo baixado [OK]", text);
            Assert.False(page.IsDownloading(page.File));
        }
    }
}
