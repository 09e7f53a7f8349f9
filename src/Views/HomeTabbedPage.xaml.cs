/*
 * Builds the tabbed home page, binds a new dashboard view model, and opens the fifth tab.
 */
using System.Timers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Acr.UserDialogs;
using quadetor.ViewModels;


namespace quadetor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeTabbedPage : TabbedPage
    {
        private DashboardViewModel viewModel;
        public HomeTabbedPage()
        {
            this.Title = "Accueil";
            InitializeComponent();
            BindingContext = viewModel = new DashboardViewModel();
            // Runs after InitializeComponent, which must create at least five tabs; fewer throws
            // an out-of-range error.
            CurrentPage = Children[4];
        }
    }
}
