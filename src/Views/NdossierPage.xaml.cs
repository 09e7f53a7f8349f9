/*
 * Binds the page to an NdossierViewModel, either passed in or newly made, and swaps in a fresh one
 * each time the page appears; the button closes the modal page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using quadetor.Models;
using Acr.UserDialogs;
using Plugin.LocalNotifications;
using Xamarin.Essentials;
using quadetor.ViewModels;

namespace quadetor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NdossierPage : ContentPage
    {
       
        NdossierViewModel viewModel;
        public NdossierPage(NdossierViewModel viewModel)
        {

            InitializeComponent();

            BindingContext = this.viewModel = viewModel;
        }

        public NdossierPage()
        {
            InitializeComponent();

            BindingContext = viewModel = new NdossierViewModel();
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A new view model is bound on every appearance, so one passed to the constructor is
            // replaced when the page first shows.
            BindingContext = viewModel = new NdossierViewModel();
        }


        async void OnNavigateButtonClicked(object sender, EventArgs e)
        {
            // The page must have been shown with PushModalAsync for this to close it.
            await Navigation.PopModalAsync();
        }

        public object MyChart { get; private set; }
    }
}
