using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SharedCode.Orm;

namespace SharedCode
{
    /// <summary>
    /// The dictionaries the download server offers. Building one brings the stored list up to
    /// date with the server's dictionaries.json; with the server out of reach the list stays as
    /// it was.
    /// </summary>
    public class Dictionaries
    {
        /// <summary>
        /// The download server's address, ending in '/'; the app sets it at start.
        /// </summary>
        public static string ServerUrl = "";

        public event DownloadProgressChangedEventHandler DownloadProgressChange;

        private CedictQuery cedict;
        private List<DownloadableDictionary> available = new List<DownloadableDictionary>();

        public Dictionaries(CedictQuery query)
        {
            cedict = query;
            try
            {
                using (var client = new WebClient())
                {
                    available = JsonConvert.DeserializeObject<List<DownloadableDictionary>>(
                        client.DownloadString(ServerUrl + "dictionaries.json"));
                }
            }
            catch (Exception)
            {
                return;
            }
            var stored = cedict.getDictionaries();
            foreach (var offered in available)
            {
                var dictionary = stored.Find(d => d.Code == offered.Code) ?? new LangDictionary { Code = offered.Code };
                dictionary.Name = offered.Name;
                dictionary.IsLatest = dictionary.IsDownloaded && dictionary.Version == offered.Version;
                cedict.saveDictionary(dictionary);
            }
        }

        /// <summary>
        /// Downloads the dictionary's file, replaces its entries with it and marks it downloaded
        /// and latest.
        /// </summary>
        public async Task DownloadAndInsertEntriesAsync(LangDictionary dictionary)
        {
            var offered = available.Find(d => d.Code == dictionary.Code);
            if (offered == null)
            {
                throw new Exception("The dictionary server could not be reached.");
            }
            byte[] data;
            using (var client = new WebClient())
            {
                client.DownloadProgressChanged += (sender, e) => DownloadProgressChange?.Invoke(this, e);
                data = await client.DownloadDataTaskAsync(new Uri(ServerUrl + offered.Filename));
            }
            await new DictionaryEntriesIO(cedict).ImportAsync(dictionary, new MemoryStream(data));
            dictionary.Version = offered.Version;
            dictionary.IsDownloaded = true;
            dictionary.IsLatest = true;
            cedict.saveDictionary(dictionary);
        }
    }
}
