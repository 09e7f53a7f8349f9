/*
 * Checks the readings list of a contract, the page of one reading, and the two steps of sending a
 * reading: typing an index, then taking and sending a photo. Helpers build a device that is
 * already signed in and placed on the reading waiting for an index, or one step further on the
 * photo page. The tests read row lines out of the screen text, the view model list or the alert
 * lines. A camera file is supplied through an environment variable.
 */
using quadetor.ViewModels;
using quadetor.Views;
using Xunit;

namespace quadetor.Tests
{
    /// <summary>
    /// Ma relève: the readings, a reading's page, the index step and the photo step.
    /// </summary>
    public class ReadingTests
    {
        /// <summary>
        /// Returns the first screen line that starts with two spaces, the row number, a dot and a
        /// space. For row 1 the prefix is two spaces then "1. ", so a row 10 line does not match.
        /// First throws if no line matches.
        /// </summary>
        static string Row(string text, int row) => text.Split('\n').First(l => l.StartsWith("  " + row + ". "));

        /// <summary>Amina's reading that waits for her index, on its page.</summary>
        static Device OnTheWaitingReading()
        {
            var device = new Device();
            device.SignIn("amina", "amina2026");
            // The first pick chooses the first contract, and the second pick opens that contract's
            // first reading.
            device.Do("pick 1");
            device.Do("pick 1");
            return device;
        }

        static Device AtThePhotoStep()
        {
            var device = OnTheWaitingReading();
            // 12700 is above the last index of 12450, so validation passes and the photo page
            // opens.
            device.Do("type INDEX COMPTEUR = 12700");
            device.Do("tap OK, Valider");
            return device;
        }

        [Fact]
        public void ReadingsGetTheirStatusFromTheRules()
        {
            using var device = new Device();
            device.SignIn("amina", "amina2026");

            // Each row's closing text comes from that reading's state. The newest reading waits
            // for an index, which also raises a notification addressed to the client.
            var text = device.Do("pick 1");

            Assert.EndsWith("Transmettre l'index compteur", Row(text, 1));
            Assert.Contains("> notification: Cher(e) Amina Hassan Ali | relever votre compteur WELNETOR, c'est votre période !", text);
            Assert.EndsWith("Cette relève est facturé", Row(text, 2));
            Assert.EndsWith("Montant :   12 600 (FDJ) | Relève facturé avec succès", Row(text, 3));
            Assert.EndsWith("Consommation :    370 (kWh) | Demande rejeté", Row(text, 4));
            Assert.EndsWith("Montant :   1 200 (FDJ) | Terminé", Row(text, 5));
            Assert.EndsWith("Facturé 0 DJF", Row(text, 6));
            Assert.EndsWith("Consommation :    0 (kWh) | Facturation en cours", Row(text, 7));
            Assert.EndsWith("Consommation :    350 (kWh) | Facturation en cours", Row(text, 8));
            Assert.EndsWith("| ...", Row(text, 9));
            // Only the first three colours are compared: the waiting reading is white, and the
            // next two share the green shade.
            var colours = ((RelevesViewModel)device.Page<RelevesPage>().BindingContext).FactPaieList.Select(r => r.COULEUR).Take(3);
            Assert.Equal(new[] { "#FFFFFF", "#e7ffec", "#e7ffec" }, colours);
        }

        [Fact]
        public void ARejectedNewestReadingAsksForTheIndexAgain()
        {
            using var device = new Device();
            device.SignIn("amina", "amina2026");

            // On the second contract the newest reading was rejected, so the list asks for the
            // index again.
            var text = device.Do("pick 2");
            Assert.EndsWith("Transmettre l'index compteur", Row(text, 1));
            Assert.Contains("> notification: Cher(e) Amina Hassan Ali | relever votre compteur WELNETOR", text);

            // The reading's page states the rejection, shows the photo sent before and offers the
            // OK button for a new index.
            text = device.Do("pick 1");
            Assert.Contains("Votre demande a été rejetée", text);
            Assert.Contains("Veuillez transmettre le relevé d'index de votre compteur!", text);
            Assert.Contains("[photo: 70 bytes]", text);
            Assert.Contains("(OK, Valider)", text);
        }

        [Fact]
        public void AReadingsPageShowsItsStateAndRetourClosesIt()
        {
            using var device = new Device();
            device.SignIn("omar", "omar2026");
            // This client has a single contract, so the screen after sign-in is already the
            // readings list.
            Assert.EndsWith("Demande en étude (en cours)", Row(device.Text, 1));

            var text = device.Do("pick 1");
            Assert.Contains("Demande en cours de traitement", text);
            Assert.Contains("[photo: 70 bytes]", text);
            // A reading under study is shown without the OK button, so no new index can be sent.
            Assert.DoesNotContain("(OK, Valider)", text);

            text = device.Do("tap Retour");
            Assert.Null(device.Page<ReleverIndexPage>());
            Assert.Contains("Ma relève - Contrat N° 50021", text);
        }

        [Fact]
        public void TheIndexStepRefusesAnIndexBelowTheLastAndOpensThePhotoStepOtherwise()
        {
            using var device = OnTheWaitingReading();

            device.Do("type INDEX COMPTEUR = 12000");
            var text = device.Do("tap OK, Valider");
            // 12000 is below the last index of 12450, so the step stays on the index page and the
            // message names both values.
            Assert.Contains("L'index saisi (12000) est inférieur au dernier index relevé (12450).", text);
            Assert.Null(device.Page<ReleverPhotoPage>());

            device.Do("type INDEX COMPTEUR = 12700");
            text = device.Do("tap OK, Valider");
            Assert.NotNull(device.Page<ReleverPhotoPage>());
            Assert.Contains("-- L'Index de votre compteur --\n12700", text);
        }

        [Fact]
        public void ThePhotoStepSendsTheIndexWithThePhoto()
        {
            using var device = AtThePhotoStep();
            var picture = Path.Combine(device.Home, "meter.jpg");
            File.WriteAllBytes(picture, new byte[1234]);
            // The camera is pointed at a 1234-byte file written in the device home, and the photo
            // step reports that size.
            Environment.SetEnvironmentVariable("QUADETOR_CAMERA", picture);

            var text = device.Do("tap PHOTO");
            Assert.Contains("[photo: 1234 bytes]", text);

            // Sending closes the photo page. After Retour and a refresh, the newest reading is
            // under study and keeps the new photo.
            text = device.Do("tap ENVOYER");
            Assert.Contains("> alert: Relève envoyée", text);
            Assert.Null(device.Page<ReleverPhotoPage>());
            device.Do("tap Retour");
            Assert.EndsWith("Demande en étude (en cours)", Row(device.Do("refresh"), 1));
            Assert.Contains("[photo: 1234 bytes]", device.Do("pick 1"));
        }

        [Fact]
        public void ThePhotoStepWithoutCameraSaysSo()
        {
            using var device = AtThePhotoStep();

            var text = device.Do("tap PHOTO");

            // Without a camera file, the step shows an alert and never offers the send button.
            Assert.Contains("> alert: :( No camera available. | No Camera [OK]", text);
            Assert.DoesNotContain("(ENVOYER)", text);
        }
    }
}
