// Stands in for Xamarin.Essentials.Browser, PhoneDialer, Map and MapLaunchOptions: what would
// be opened outside the app is printed on the screen (">> browser: URL", ">> dial: NUMBER",
// ">> map: TEXT").
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Browser
    {
        // As in the library, the string is made a Uri at once, so a bad one throws before any task.
        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));

        public static Task OpenAsync(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            Console.WriteLine(">> browser: " + uri.AbsoluteUri);
            return Task.FromResult(true);
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
                throw new ArgumentNullException(nameof(number));
            Console.WriteLine(">> dial: " + number);
        }
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
    }

    public static class Map
    {
        public static Task OpenAsync(Location location, MapLaunchOptions options = null)
        {
            if (location == null)
                throw new ArgumentNullException(nameof(location));
            var text = string.Format(CultureInfo.InvariantCulture, "{0},{1}", location.Latitude, location.Longitude);
            if (!string.IsNullOrEmpty(options?.Name))
                text += " (" + options.Name + ")";
            Console.WriteLine(">> map: " + text);
            return Task.FromResult(true);
        }
    }
}
