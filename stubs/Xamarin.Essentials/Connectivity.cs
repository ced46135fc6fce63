// Stands in for Xamarin.Essentials.Connectivity and NetworkAccess. The network state is what the
// host sets with SetNetworkAccess (the launcher's "network on|off"); it starts as Internet.
namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public static class Connectivity
    {
        static volatile NetworkAccess access = NetworkAccess.Internet;

        public static NetworkAccess NetworkAccess => access;

        /// <summary>Host control: sets the network state the app sees.</summary>
        public static void SetNetworkAccess(NetworkAccess networkAccess)
        {
            access = networkAccess;
        }
    }
}
