// Stands in for Xamarin.Essentials.Geocoding: addresses are looked up by the backend stand-in,
// GET {CAREWORKER_BASE_URL}/geocode?address=... answering [{"latitude":..,"longitude":..}].
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    public static class Geocoding
    {
        static readonly HttpClient http = new HttpClient();

        public static async Task<IEnumerable<Location>> GetLocationsAsync(string address)
        {
            if (address == null)
                throw new ArgumentNullException(nameof(address));
            // Android's geocoder needs the network and fails with an IOException without it.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                throw new IOException("Geocoding failed: no network connection.");

            var baseUrl = Environment.GetEnvironmentVariable("CAREWORKER_BASE_URL");
            if (string.IsNullOrEmpty(baseUrl))
                baseUrl = "https://stagingapi.example";
            var url = baseUrl.TrimEnd('/') + "/geocode?address=" + Uri.EscapeDataString(address);

            using (var response = await http.GetAsync(url).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                var items = JArray.Parse(json);
                return items.Select(i => new Location((double)i["latitude"], (double)i["longitude"])).ToList();
            }
        }
    }
}
