/*
 * Shows a list bound to a RelevesViewModel, either one that is passed in or a new one. Selecting a
 * Releve opens a modal ReleverIndexPage built from it. Each time the page appears, a zero
 * App.NUM_CONTRAT sends it to the Contrats menu entry; otherwise FactPaieList is loaded once, when
 * it is empty.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using quadetor.Models;
using quadetor.Services;
using quadetor.Views;
using quadetor.ViewModels;
using ImageCircle.Forms.Plugin.Abstractions;

namespace quadetor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RelevesPage : ContentPage
    {
        RelevesViewModel viewModel;

        MainPage RootPage { get => Application.Current.MainPage as MainPage; }

        public RelevesPage(RelevesViewModel viewModel)
        {
            InitializeComponent();

            // Keeping the same instance in the field and in BindingContext makes commands run on
            // the object the XAML binds to.
            BindingContext = this.viewModel = viewModel;

        }

        public RelevesPage()
        {
            InitializeComponent();

            BindingContext = viewModel = new RelevesViewModel();

        }
        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args) {
            var releve = args.SelectedItem as Releve;
            // Clearing the selection below raises this event again with null, and this return
            // stops that event from opening a second page.
            if (releve == null)
                return;
            var releverIndexViewModel = new ReleverIndexViewModel(releve);
            var releverIndexPage= new ReleverIndexPage(releverIndexViewModel);
        
            // Once the push completes, the selection is reset so the same row can be tapped again.
            await Navigation.PushModalAsync(releverIndexPage);
            //deselect item
            ((ListView)sender).SelectedItem = null;
        }
        async void OnPreviousPageButtonClicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync(false);
            viewModel.LoadFactPaieCommand.Execute(null);

        }


        protected async override void OnAppearing()
        {
            base.OnAppearing();
            if (App.NUM_CONTRAT==0)
            {
                await RootPage.NavigateFromMenu((int)MenuItemType.Contrats);
                return;
            }
            // Loading only an empty list keeps the existing data when the page reappears, for
            // example after the modal page closes.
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
