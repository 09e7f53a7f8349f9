/*
 * Exposes App's client name and id, joined by '-', and address, copied once at construction.
 */
namespace quadetor.ViewModels
{
    public class MenuViewModel : BaseViewModel
    {
        public string NomClient { get; set; } = App.NomClient+'-'+ App.IdClient;
        public string Adresse { get; set; } = App.Adresse;

        public MenuViewModel()
        {

        }
    }
}
