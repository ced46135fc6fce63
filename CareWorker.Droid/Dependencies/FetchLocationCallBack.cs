using Android.Content;
using Android.Gms.Location;
using CareWorker.Utils;

namespace CareWorker.Droid.Dependencies
{
    /// <summary>
    /// Receives the fused location updates and keeps Settings.Latitute/Longitute current, as
    /// strings in the current culture (the pages parse them back with double.Parse).
    /// </summary>
    public class FetchLocationCallBack : LocationCallback
    {
        public FetchLocationCallBack() { }
        public FetchLocationCallBack(Context context) { }

        public override void OnLocationResult(LocationResult result)
        {
            var location = result?.LastLocation;
            if (location == null) return;
            Settings.Latitute = location.Latitude.ToString();
            Settings.Longitute = location.Longitude.ToString();
        }
    }
}
