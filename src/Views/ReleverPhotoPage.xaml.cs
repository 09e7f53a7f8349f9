#pragma warning disable 1591

namespace quadetor.Views {
	
	
	/// <summary>
	/// ReleverPhotoPage
	/// </summary>
	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class ReleverPhotoPage : global::Xamarin.Forms.ContentPage {
		
		private global::quadetor.ViewModels.ReleverPhotoViewModel viewModel;
		
		public object MyChart { get; private set; }
		
		public ReleverPhotoPage() {
			this.InitializeComponent();
			// Overrides the XAML-declared view model, keeping viewModel and the bindings on one
			// instance.
			base.BindingContext = viewModel = new quadetor.ViewModels.ReleverPhotoViewModel();
			viewModel.PhotoImageSource = PhotoImage;
		}

		public ReleverPhotoPage(quadetor.ViewModels.ReleverPhotoViewModel viewModel) {
			this.InitializeComponent();
			base.BindingContext = this.viewModel = viewModel;
			viewModel.PhotoImageSource = PhotoImage;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Each appearance builds a fresh view model, so an earlier photo or error message is
			// discarded.
			base.BindingContext = viewModel = new quadetor.ViewModels.ReleverPhotoViewModel();
			viewModel.PhotoImageSource = PhotoImage;
		
		}
	}
}
