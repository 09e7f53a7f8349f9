/*
 * Builds the page, then passes the given address to Device.OpenUri so the system opens it outside
 * the app.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace quadetor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebViewPage : ContentPage
    {
        public WebViewPage(Uri Url)
        {
            InitializeComponent();
            Device.OpenUri(Url);

        }


    }
}
