using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace quadetor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            // Builds the XAML layout and sets a LoginViewModel as binding context.
            InitializeComponent();
        }
    }
}
