/*
 * Shows a compiled XAML page whose bindings resolve against a ReleverPhotoViewModel, either one
 * passed in by the caller or a new one the page creates itself.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using quadetor.ViewModels;

namespace quadetor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SimulationPage : ContentPage
    {
        ReleverPhotoViewModel viewModel;
        public object MyChart { get; private set; }

        public SimulationPage(ReleverPhotoViewModel viewModel)
        {
            InitializeComponent();

            // The chained assignment keeps the field and the binding context pointing at the same
            // view model instance.
            BindingContext = this.viewModel = viewModel;
        }

        public SimulationPage()
        {
            InitializeComponent();

            // A newly created view model starts this page with its own state.
            BindingContext = viewModel = new ReleverPhotoViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
