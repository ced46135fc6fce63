using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.Content;
using CareWorker.Interfaces;

namespace CareWorker.Droid.Dependencies
{
    /// <summary>
    /// Starts and stops the fused location updates set up in MainActivity (its client, request
    /// and callback); the callback keeps Settings.Latitute/Longitute current.
    /// </summary>
    public class FetchLocationAndroid : IMyLocation
    {
        static bool requesting;
        readonly Context context;

        public FetchLocationAndroid() { }
        public FetchLocationAndroid(Context context) { this.context = context; }

        /// <summary>Called on every appearance of the clock-in pages; a second call changes nothing.</summary>
        public void Start_ClockInLocation()
        {
            if (requesting) return;
            var ctx = context ?? MainActivity.ActivityContext;
            if (ContextCompat.CheckSelfPermission(ctx, Android.Manifest.Permission.AccessFineLocation) != Permission.Granted) return;
            MainActivity.fusedLocationProviderClient.RequestLocationUpdates(MainActivity.locationRequest, MainActivity.locationCallback, Looper.MainLooper);
            requesting = true;
        }

        /// <summary>May be called when nothing was started.</summary>
        public void Stop_ClockInLocation()
        {
            if (!requesting) return;
            MainActivity.fusedLocationProviderClient.RemoveLocationUpdates(MainActivity.locationCallback);
            requesting = false;
        }
    }
}
