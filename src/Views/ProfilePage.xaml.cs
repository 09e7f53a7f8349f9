using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace quadetor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPage
    {
        /// <summary>
        /// Shows the signed-in client as App holds it when the page is built.
        /// </summary>
        public ProfilePage()
        {
            InitializeComponent();
        }
    }
}
