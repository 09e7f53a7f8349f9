/*
 * Lists a store's items; each implementation decides what forceRefresh does.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace quadetor.Services
{
    public interface IDataStore<T>
    {
        Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false);
    }
}
