using Plugin.Messaging;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace quadetor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactsWelnetorPage : ContentPage
    {
        /// <summary>
        /// Each private handler below is named by a Clicked attribute in the page's XAML, so
        /// renaming one means renaming it there too. With compiled XAML, a mismatch fails the
        /// build.
        /// </summary>
        public ContactsWelnetorPage()
        {
            // This must run before anything else touches the page: it builds the buttons, hooks up
            // their Clicked handlers and creates the view model used as binding context.
            InitializeComponent();
        }
        /// <summary>
        /// Méthode permettant d'appeler un numéro de téléphone du service dépannage
        /// </summary>
        private void Djibouti1(object sender, EventArgs e)
        {
            // The dialed string is the button's label with "+253" in front and the space removed,
            // so "20 000001" becomes "+25320000001". The label and the dialed string live in
            // different files, so change both together.
            var phoneDialer = CrossMessaging.Current.PhoneDialer;
            // When the device cannot place calls, the tap does nothing and no message is shown.
            if (phoneDialer.CanMakePhoneCall)
                phoneDialer.MakePhoneCall("+25320000001");
        }
        /// <summary>
        /// Méthode permettant d'appeler un numéro de téléphone du service dépannage
        /// </summary>
        private void Djibouti2(object sender, EventArgs e)
        {
            var phoneDialer = CrossMessaging.Current.PhoneDialer;
            if (phoneDialer.CanMakePhoneCall)
                phoneDialer.MakePhoneCall("+25320000002");
        }
        /// <summary>
        /// Méthode permettant d'appeler un numéro de téléphone du service dépannage
        /// </summary>
        private void Arta1(object sender, EventArgs e)
        {
            // Arta has a single number, so there is no Arta2 handler.
            var phoneDialer = CrossMessaging.Current.PhoneDialer;
            if (phoneDialer.CanMakePhoneCall)
                phoneDialer.MakePhoneCall("+25320000003");
        }
        /// <summary>
        /// Méthode permettant d'appeler un numéro de téléphone du service dépannage
        /// </summary>
        private void Alisabieh1(object sender, EventArgs e)
        {
            var phoneDialer = CrossMessaging.Current.PhoneDialer;
            if (phoneDialer.CanMakePhoneCall)
                phoneDialer.MakePhoneCall("+25320000004");
        }
        /// <summary>
        /// Méthode permettant d'appeler un numéro de téléphone du service dépannage
        /// </summary>
        private void Alisabieh2(object sender, EventArgs e)
        {
            var phoneDialer = CrossMessaging.Current.PhoneDialer;
            if (phoneDialer.CanMakePhoneCall)
                phoneDialer.MakePhoneCall("+25320000005");
        }
        /// <summary>
        /// Méthode permettant d'appeler un numéro de téléphone du service dépannage
        /// </summary>
        private void Dikhil1(object sender, EventArgs e)
        {
            var phoneDialer = CrossMessaging.Current.PhoneDialer;
            if (phoneDialer.CanMakePhoneCall)
                phoneDialer.MakePhoneCall("+25320000006");
        }
        /// <summary>
        /// Méthode permettant d'appeler un numéro de téléphone du service dépannage
        /// </summary>
        private void Dikhil2(object sender, EventArgs e)
        {
            var phoneDialer = CrossMessaging.Current.PhoneDialer;
            if (phoneDialer.CanMakePhoneCall)
                phoneDialer.MakePhoneCall("+25320000007");
        }
        /// <summary>
        /// Méthode permettant d'appeler un numéro de téléphone du service dépannage
        /// </summary>
        private void Tadjoura1(object sender, EventArgs e)
        {
            var phoneDialer = CrossMessaging.Current.PhoneDialer;
            if (phoneDialer.CanMakePhoneCall)
                phoneDialer.MakePhoneCall("+25320000008");
        }
        /// <summary>
        /// Méthode permettant d'appeler un numéro de téléphone du service dépannage
        /// </summary>
        private void Tadjoura2(object sender, EventArgs e)
        {
            var phoneDialer = CrossMessaging.Current.PhoneDialer;
            if (phoneDialer.CanMakePhoneCall)
                phoneDialer.MakePhoneCall("+25320000009");
        }
        /// <summary>
        /// Méthode permettant d'appeler un numéro de téléphone du service dépannage
        /// </summary>
        private void Obock1(object sender, EventArgs e)
        {
            var phoneDialer = CrossMessaging.Current.PhoneDialer;
            if (phoneDialer.CanMakePhoneCall)
                phoneDialer.MakePhoneCall("+25320000010");
        }
        /// <summary>
        /// Méthode permettant d'appeler un numéro de téléphone du service dépannage
        /// </summary>
        private void Obock2(object sender, EventArgs e)
        {
            var phoneDialer = CrossMessaging.Current.PhoneDialer;
            if (phoneDialer.CanMakePhoneCall)
                phoneDialer.MakePhoneCall("+25320000011");
        }
        /// <summary>
        /// Méthode permettant d'appeler un numéro de téléphone de la Direction
        /// </summary>
        private void Dir1(object sender, EventArgs e)
        {
            // The management numbers follow the same pattern as the breakdown numbers. Dir1 and
            // Dir2 are on the first row of buttons, Dir3 and Dir4 on the second.
            var phoneDialer = CrossMessaging.Current.PhoneDialer;
            if (phoneDialer.CanMakePhoneCall)
                phoneDialer.MakePhoneCall("+25320000012");
        }
        /// <summary>
        /// Méthode permettant d'appeler un numéro de téléphone de la Direction
        /// </summary>
        private void Dir2(object sender, EventArgs e)
        {
            var phoneDialer = CrossMessaging.Current.PhoneDialer;
            if (phoneDialer.CanMakePhoneCall)
                phoneDialer.MakePhoneCall("+25320000013");
        }
        /// <summary>
        /// Méthode permettant d'appeler un numéro de téléphone de la Direction
        /// </summary>
        private void Dir3(object sender, EventArgs e)
        {
            var phoneDialer = CrossMessaging.Current.PhoneDialer;
            if (phoneDialer.CanMakePhoneCall)
                phoneDialer.MakePhoneCall("+25320000014");
        }
        /// <summary>
        /// Méthode permettant d'appeler un numéro de téléphone de la Direction
        /// </summary>
        private void Dir4(object sender, EventArgs e)
        {
            var phoneDialer = CrossMessaging.Current.PhoneDialer;
            if (phoneDialer.CanMakePhoneCall)
                phoneDialer.MakePhoneCall("+25320000015");
        }
    }
}
