/*
 * Shows a page whose title carries App.NUM_CONTRAT and which binds to a DashboardViewModel. When
 * the page appears and the view model's contract list is empty, it loads contracts. Tapping a
 * contract opens its detail page, then the list selection is cleared.
 */
using System;
using Xamarin.Forms;

using quadetor.Models;
using quadetor.Services;
using quadetor.Views;
using quadetor.ViewModels;



namespace quadetor.Views
{
    public partial class DasboardPage : ContentPage
    {
        DashboardViewModel viewModel;

        public DasboardPage()
        {
            InitializeComponent();
            Title = "Contrat N°" + App.NUM_CONTRAT;
            // The view model is kept in a field so OnAppearing can inspect its list.
            BindingContext = viewModel = new DashboardViewModel();
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var c = args.SelectedItem as Contrats;
            if (c == null)
                return;

            // Selection is cleared after navigation so the same row can raise the event again.
            await Navigation.PushAsync(new ItemDetailPage(new ItemDetailViewModel(c)));

            // Manually deselect item
            ContratsListView.SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The list reloads only when empty, so returning from a detail page keeps the
            // already-loaded items.
            if (viewModel.ContratsList.Count == 0)
                viewModel.LoadContratsCommand.Execute(null);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
