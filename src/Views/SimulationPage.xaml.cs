using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using quadetor.ViewModels;

namespace quadetor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SimulationPage : ContentPage
    {
        SimulationViewModel viewModel;
        public object MyChart { get; private set; }

        /// <summary>
        /// Overrides the view model the XAML already assigns.
        /// </summary>
        public SimulationPage(SimulationViewModel viewModel)
        {
            InitializeComponent();

            BindingContext = this.viewModel = viewModel;
        }

        public SimulationPage()
        {
            InitializeComponent();

            BindingContext = viewModel = new SimulationViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Each appearance replaces the view model, so the entered index and last result are
            // discarded on return to the page, and any view model passed to the constructor is
            // lost.
            BindingContext = viewModel = new SimulationViewModel();
        }
    }
}
