/*
 * Sets the page title and offers a command that opens the contact web page through Device.OpenUri,
 * outside the app.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace quadetor.ViewModels
{
    public class ContactsWelnetorViewModel : BaseViewModel
    {
        public ContactsWelnetorViewModel()
        {
            Title = "Contact WELNETOR";
            OpenWebCommand = new Command(() => Device.OpenUri(new Uri("https://www.utility.example/contact.html")));
        }

        public ICommand OpenWebCommand { get; }
    }
}
