// Stands in for Xamarin.Essentials.Browser: what would be opened outside the app is printed on
// the screen (">> browser: URL").
using System;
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
}
