// Stands in for Syncfusion.Licensing: registering a key does nothing and grants nothing.
namespace Syncfusion.Licensing
{
    public class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey) { }
    }
}
