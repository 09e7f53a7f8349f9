/*
 * Shows one item: the page builds its XAML layout, then binds to the view model it is given, which
 * it keeps in a field.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using quadetor.ViewModels;

namespace quadetor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemDetailPage : ContentPage
    {
        ItemDetailViewModel viewModel;

        public ItemDetailPage(ItemDetailViewModel viewModel)
        {
            InitializeComponent();

            BindingContext = this.viewModel = viewModel;
        }
    }
}
