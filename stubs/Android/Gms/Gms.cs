// Stands in for Google Play services (Xamarin.GooglePlayServices.*): Tasks, GoogleApiClient and
// Statuses, the fused location provider (fed by AndroidHost.SetLocation; callbacks run on the UI
// thread), the location settings check (satisfied while the device's location is on) and the
// SMS Retriever (starts; no SMS reaches this device).
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using CareWorker.Host;

namespace Android.Gms.Tasks
{
    public interface IOnCompleteListener { void OnComplete(Task task); }

    public abstract class Task : Java.Lang.Object
    {
        public abstract bool IsSuccessful { get; }
        public abstract System.Exception Exception { get; }

        public Task AddOnCompleteListener(Activity activity, IOnCompleteListener listener) => AddOnCompleteListener(listener);
        public Task AddOnCompleteListener(IOnCompleteListener listener) { AndroidHost.Post(() => listener.OnComplete(this)); return this; }
    }

    sealed class CompletedTask : Task
    {
        /// <summary>
        /// Every task from this stub succeeds with no exception, while real Play services tasks can
        /// fail and carry the error.
        /// </summary>
        public override bool IsSuccessful => true;
        public override System.Exception Exception => null;
    }
}

namespace Android.Gms.Common.Apis
{
    public class Api : Java.Lang.Object { }

    public abstract class GoogleApiClient : Java.Lang.Object
    {
        public abstract void Connect();

        public class Builder
        {
            public Builder(Context context) { }
            public Builder AddApi(Api api) => this;
            public GoogleApiClient Build() => new Client();
        }

        sealed class Client : GoogleApiClient
        {
            /// <summary>
            /// Connect does nothing here and the builder ignores its context and APIs, while the
            /// real client starts a connection to Play services.
            /// </summary>
            public override void Connect() { }
        }
    }

    public class CommonStatusCodes
    {
        public const int Success = 0;
        public const int Timeout = 15;
    }

    public class Statuses : Java.Lang.Object
    {
        public Statuses(int statusCode) { StatusCode = statusCode; }
        public int StatusCode { get; }
        /// <summary>
        /// This only prints the settings-check action: unlike Play services, no resolution dialog
        /// opens and no result comes back to the activity under the request code.
        /// </summary>
        public void StartResolutionForResult(Activity activity, int requestCode) => AndroidHost.Print("intent", "com.google.android.gms.location.settings.CHECK_SETTINGS");
    }
}

namespace Android.Gms.Location
{
    using Android.Gms.Common.Apis;
    using Android.Locations;

    public class LocationServices
    {
        public static readonly Api API = new Api();
        public static readonly ISettingsApi SettingsApi = new SettingsApiImpl();
        public static FusedLocationProviderClient GetFusedLocationProviderClient(Activity activity) => new FusedLocationProviderClient();

        sealed class SettingsApiImpl : Java.Lang.Object, ISettingsApi { }
    }

    public class FusedLocationProviderClient : Java.Lang.Object
    {
        internal FusedLocationProviderClient() { }

        /// <summary>
        /// The request's priority and intervals and the looper are ignored here, while the real
        /// client honours them.
        /// </summary>
        public Android.Gms.Tasks.Task RequestLocationUpdates(LocationRequest request, LocationCallback callback, Looper looper)
        {
            AndroidHost.AddLocationCallback(callback);
            return new Android.Gms.Tasks.CompletedTask();
        }

        public Android.Gms.Tasks.Task RemoveLocationUpdates(LocationCallback callback)
        {
            AndroidHost.RemoveLocationCallback(callback);
            return new Android.Gms.Tasks.CompletedTask();
        }
    }

    public class LocationRequest : Java.Lang.Object
    {
        public const int PriorityHighAccuracy = 100;
        public const int PriorityBalancedPowerAccuracy = 102;

        public static LocationRequest Create() => new LocationRequest();
        public int Priority { get; private set; } = PriorityBalancedPowerAccuracy;
        public long Interval { get; private set; } = 3600000;
        public long FastestInterval { get; private set; } = 600000;
        public LocationRequest SetPriority(int priority) { Priority = priority; return this; }
        public LocationRequest SetInterval(long millis) { Interval = millis; return this; }
        public LocationRequest SetFastestInterval(long millis) { FastestInterval = millis; return this; }
    }

    public class LocationCallback : Java.Lang.Object
    {
        public virtual void OnLocationResult(LocationResult result) { }
    }

    public class LocationResult : Java.Lang.Object
    {
        LocationResult(IList<Location> locations) { Locations = locations.ToList(); }
        public static LocationResult Create(IList<Location> locations) => new LocationResult(locations);
        public IList<Location> Locations { get; }
        public Location LastLocation => Locations.LastOrDefault();
    }

    public interface ISettingsApi { }

    public static class ISettingsApiExtensions
    {
        /// <summary>
        /// The client and the requested settings are ignored here, and only whether location is on
        /// decides the status.
        /// </summary>
        public static System.Threading.Tasks.Task<LocationSettingsResult> CheckLocationSettingsAsync(this ISettingsApi api, GoogleApiClient client, LocationSettingsRequest locationSettingsRequest) =>
            System.Threading.Tasks.Task.FromResult(new LocationSettingsResult(new Statuses(AndroidHost.LocationEnabled ? LocationSettingsStatusCodes.Success : LocationSettingsStatusCodes.ResolutionRequired)));
    }

    public class LocationSettingsRequest : Java.Lang.Object
    {
        public class Builder
        {
            public Builder AddLocationRequest(LocationRequest request) => this;
            public Builder SetAlwaysShow(bool show) => this;
            public LocationSettingsRequest Build() => new LocationSettingsRequest();
        }
    }

    public class LocationSettingsResult : Java.Lang.Object
    {
        internal LocationSettingsResult(Statuses status) { Status = status; }
        public Statuses Status { get; }
    }

    public class LocationSettingsStatusCodes
    {
        public const int Success = 0;
        public const int ResolutionRequired = 6;
    }
}

namespace Android.Gms.Auth.Api.Phone
{
    public sealed class SmsRetriever
    {
        public const string SmsRetrievedAction = "com.google.android.gms.auth.api.phone.SMS_RETRIEVED";
        public const string ExtraStatus = "com.google.android.gms.auth.api.phone.EXTRA_STATUS";
        public const string ExtraSmsMessage = "com.google.android.gms.auth.api.phone.EXTRA_SMS_MESSAGE";
        public static SmsRetrieverClient GetClient(Activity activity) => new SmsRetrieverClient();
    }

    public class SmsRetrieverClient : Java.Lang.Object
    {
        internal SmsRetrieverClient() { }
        public Android.Gms.Tasks.Task StartSmsRetriever() => new Android.Gms.Tasks.CompletedTask();
    }
}
