/*
 * Holds one Contrats for a detail page; Title uses its NUM_CONTRAT, or just the prefix when null.
 */
using quadetor.Models;

namespace quadetor.ViewModels
{
    public class ItemDetailViewModel : BaseViewModel
    {
        public Contrats contrat { get; set; }
        public ItemDetailViewModel(Contrats contrats = null)
        {
            Title = "Contrat N° "+ contrats?.NUM_CONTRAT;
            contrat = contrats;
        }
    }
}
