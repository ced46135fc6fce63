/*
 * Reports whether location is unusable, from the state of the device's location providers and the
 * fine-location permission.
 */
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.Support.V4.Content;
using CareWorker.Interfaces;

namespace CareWorker.Droid.Dependencies
{
    /// <summary>True when location can't be had: the device's location is off or not allowed.</summary>
    public class Check_LocationAccess : ICheck_LocationAccess
    {
        public bool GetLocationStatus()
        {
            Context context = MainActivity.ActivityContext ?? Android.App.Application.Context;
            var manager = (LocationManager)context.GetSystemService(Context.LocationService);
            bool enabled = manager.IsProviderEnabled(LocationManager.GpsProvider) || manager.IsProviderEnabled(LocationManager.NetworkProvider);
            bool allowed = ContextCompat.CheckSelfPermission(context, Android.Manifest.Permission.AccessFineLocation) == Permission.Granted;
            // True when either part fails: GPS on but the permission denied gives true, and only
            // an enabled provider plus a granted permission gives false.
            return !(enabled && allowed);
        }
    }
}
