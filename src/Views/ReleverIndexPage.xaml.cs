/*
 * Code-behind for a modal page that shows data bound from the view model passed in, and closes
 * itself when its navigate button is clicked.
 */
using System;
using quadetor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace quadetor.Views {
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ReleverIndexPage : ContentPage {
    ReleverIndexViewModel viewModel;

    public object MyChart { get; private set; }

    public ReleverIndexPage(ReleverIndexViewModel viewModel) {
      InitializeComponent();

      // The same view model is kept in the field and set as the binding context.
      BindingContext = this.viewModel = viewModel;
    }

    protected override void OnAppearing() {
      base.OnAppearing();
    }

    async void OnNavigateButtonClicked(object sender, EventArgs e) {
      // PopModalAsync only closes this page if it was pushed as a modal page.
      await Navigation.PopModalAsync();
    }
  }
}
