/*
 * Answers every request with the same three fixed items from memory, with no network call and no
 * change between calls.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using quadetor.Models;

namespace quadetor.Services
{
    /// <summary>
    /// The data store App registers when UseMockDataStore is set: items held in memory.
    /// </summary>
    public class MockDataStore : IDataStore<Item>
    {
        /// <summary>
        /// Built once per store instance and returned as it stands by GetItemsAsync, so every call
        /// yields this same list.
        /// </summary>
        readonly List<Item> items = new List<Item>
        {
            new Item { Id = "1", Text = "Mes factures", Description = "Factures et encaissements du contrat." },
            new Item { Id = "2", Text = "Ma relève", Description = "Relevés du compteur et auto-relève." },
            new Item { Id = "3", Text = "Suivi conso", Description = "Consommation du contrat par mois." }
        };

        /// <summary>
        /// forceRefresh is ignored, and the task is already complete when returned.
        /// </summary>
        public Task<IEnumerable<Item>> GetItemsAsync(bool forceRefresh = false)
        {
            return Task.FromResult<IEnumerable<Item>>(items);
        }
    }
}
