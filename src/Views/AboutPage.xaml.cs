/*
 * Xamarin.Forms page code-behind whose content comes entirely from its build-time-compiled XAML.
 */
using quadetor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace quadetor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
