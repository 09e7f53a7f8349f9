using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using quadetor.Models;

namespace quadetor.Services
{
    /// <summary>
    /// The data store App registers by default: the items of api/item at App.AzureBackendUrl, read
    /// again when forceRefresh is set and the network is up.
    /// </summary>
    public class AzureDataStore : IDataStore<Item>
    {
        IEnumerable<Item> items = new List<Item>();

        public async Task<IEnumerable<Item>> GetItemsAsync(bool forceRefresh = false)
        {
            if (forceRefresh && NetworkCheck.IsInternet())
            {
                using var client = new HttpClient { BaseAddress = new Uri(App.AzureBackendUrl + "/") };
                string json = await client.GetStringAsync("api/item");
                items = JObject.Parse(json)["Data"].ToObject<List<Item>>();
            }
            return items;
        }
    }
}
