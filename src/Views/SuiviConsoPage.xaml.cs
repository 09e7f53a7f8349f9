/*
 * Shows an ImpayesViewModel, passed in or created here, as the page's binding context and loads
 * its FactPaieList on appearing.
 */
using quadetor.Models;
using quadetor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace quadetor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SuiviConsoPage : ContentPage
    {
        private ImpayesViewModel viewModel;

        public SuiviConsoPage(ImpayesViewModel viewModel)
        {
            InitializeComponent();

            BindingContext = this.viewModel = viewModel;
        }

        public SuiviConsoPage()
        {
            InitializeComponent();

            BindingContext = viewModel = new ImpayesViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Loads only while the list is empty, so coming back to the page keeps existing items;
            // an empty result is fetched again next time.
            if (viewModel.FactPaieList.Count == 0)
            {
                viewModel.LoadFactPaieCommand.Execute(null);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
