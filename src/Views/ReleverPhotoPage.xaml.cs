/*
 * Page that binds itself to a ReleverPhotoViewModel and hands that view model the page's
 * PhotoImage element. Whichever view model a constructor sets is replaced by a fresh one in
 * OnAppearing.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace quadetor.Views {
	
	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReleverPhotoPage : ContentPage {
		
		private quadetor.ViewModels.ReleverPhotoViewModel viewModel;
		
		public object MyChart { get; private set; }
		
		public ReleverPhotoPage() {
			// InitializeComponent creates the XAML elements, so PhotoImage is only available to
			// hand over after this call.
			this.InitializeComponent();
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
			// Runs each time the page appears, so the view model passed to the second constructor
			// is replaced and earlier state is not kept.
			base.BindingContext = viewModel = new quadetor.ViewModels.ReleverPhotoViewModel();
			viewModel.PhotoImageSource = PhotoImage;
		
		}
	}
}
