/*
 * Hosts the Xamarin.Forms app on Android. OnCreate sets up theming, location objects, dependency
 * services, analytics and licensing, asks for runtime permissions, and then loads App. Images come
 * back through OnActivityResult, are turned upright from their EXIF orientation in HandleBitmap,
 * written to the app's external Pictures folder under App.ImageIdToSave, and sent to shared code
 * as JPEG bytes over MessagingCenter. The lifecycle callbacks log Segment events for the saved
 * employee id and drive InactivityHandler: OnPause starts its timer, and OnResume, OnStop and
 * OnDestroy stop it.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Gms.Auth.Api.Phone;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Provider;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Xamarin.Forms.Platform.Android;
using Android.Runtime;
using Android.Util;
using Android.Webkit;
using Android.Widget;
using CareWorker.Droid.Dependencies;
using CareWorker.Droid.Utils;
using CareWorker.Utils;
using System.Threading.Tasks;
using Xamarin.Forms;
using Color = Android.Graphics.Color;
using Uri = Android.Net.Uri;

namespace CareWorker.Droid
{
    /// <summary>
    /// Because orientation and screen-size changes are declared here, rotating the device does not
    /// recreate the activity. OnCreate therefore does not run again on rotation, and
    /// HomePage.firstTime is not reset then.
    /// </summary>
    [Activity(Label = "Care Worker", Icon = "@mipmap/icon", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// The value 0 is shared with RequestLocationId and with the requestCode 0 branch of
        /// OnActivityResult. Permission results and activity results arrive through different
        /// callbacks, so the shared value does not mix them up.
        /// </summary>
        private static readonly int REQUEST_CAMERA = 0;
        private readonly string[] PermissionsLocation = { Android.Manifest.Permission.AccessCoarseLocation, Android.Manifest.Permission.AccessFineLocation };
        //Location Permission
        public static FusedLocationProviderClient fusedLocationProviderClient;
        /// <summary>
        /// OnCreate sets these to high accuracy with a 10 s interval and a 5 s fastest interval.
        /// getLocationPermission builds its own local LocationRequest and leaves this one alone.
        /// </summary>
        public static LocationRequest locationRequest;
        public static LocationCallback locationCallback;
        /// <summary>
        /// OnCreate copies the activity's PackageManager here so code without an Activity reference
        /// can read it.
        /// </summary>
        public static PackageManager pm;
        const int RequestLocationId = 0;
        public static readonly int PickImageId = 1000;
        public static TaskCompletionSource<System.IO.Stream> PickImageTaskCompletionSource { set; get; }
        public string TAG
        {
            get;
            private set;
        }

        /// <summary>
        /// OnCreate assigns the current activity here. The image code uses it to call
        /// GetExternalFilesDir, including from background tasks that have no other reference to the
        /// activity.
        /// </summary>
        internal static Context ActivityContext { get; set; }
        /// <summary>
        /// This matches the storage branch in OnRequestPermissionsResult, which
        /// checkExternalStorage triggers. The requestCode 1 branch in OnActivityResult uses the
        /// same number but arrives through a separate callback.
        /// </summary>
        private static readonly int EXTERNAL_STORAGE = 1;
        const int REQUEST_LOCATION = 1;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // This flag is reset on every create and again in OnDestroy, so the home page sees a
            // fresh start after the activity is rebuilt.
            CareWorker.Views.Home.HomePage.firstTime = true;

            // Xamarin.Forms reads the tab and toolbar layouts during base.OnCreate, so both must
            // be set before that call.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
            base.SetTheme(Resource.Style.MainTheme);
            base.OnCreate(savedInstanceState);
            // ActivityContext is assigned before any image or location code can run, so their
            // static lookups find this activity.
            ActivityContext = this;
            pm = PackageManager;
            // Each launch extra is logged as a string. GetString yields null for values that are
            // not strings.
            if (Intent.Extras != null)
            {
                foreach (var key in Intent.Extras.KeySet())
                {
                    var value = Intent.Extras.GetString(key);
                    Log.Debug(TAG, "Key: {0} Value: {1}", key, value);
                }
            }

            // Remote debugging of WebView content is available only from API 19, so older versions
            // skip the call.
            if ((int)Build.VERSION.SdkInt >= 19)
            {
                Android.Webkit.WebView.SetWebContentsDebuggingEnabled(true);
            }
            // An empty builder installs a VM policy with no detections. As a result, file-scheme
            // Uris such as those from Uri.FromFile are not flagged.
            var b = new StrictMode.VmPolicy.Builder();
            StrictMode.SetVmPolicy(b.Build());
            // Android runs one permission request at a time, so location, storage and audio are
            // asked for together. Code 7021 has no branch in OnRequestPermissionsResult; its
            // results reach only Xamarin.Essentials and the base class.
            ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.WriteExternalStorage, Android.Manifest.Permission.RecordAudio }, 7021);

            // The fused client, request and callback are stored in the static fields so other
            // classes can start or stop updates with the same objects.
            fusedLocationProviderClient = LocationServices.GetFusedLocationProviderClient(this);
            locationRequest = new LocationRequest().SetPriority(LocationRequest.PriorityHighAccuracy).SetInterval(10000).SetFastestInterval(5000);
            locationCallback = new FetchLocationCallBack(this);


            var locationDependancyService = new FetchLocationAndroid(this);

            // Registration lets shared code resolve these Android implementations through
            // DependencyService.Get.
            DependencyService.Register<AppVersionProvider>();
            DependencyService.Register<CameraAndroid>();
            DependencyService.Register<ContactPicker>();
            DependencyService.Register<FileStore>();
            DependencyService.Register<FetchLocationAndroid>();
            DependencyService.Register<Rating_App>();
            DependencyService.Register<Share>();
            DependencyService.Register<Check_LocationAccess>();
            DependencyService.Register<AudioRecorder>();
            DependencyService.Register<ToolbarItemBadgeService>();

            // With SetAsync(true), Track calls return without waiting for delivery.
            Segment.Analytics.Initialize("YOUR_SEGMENT_WRITE_KEY",
                    new Segment.Config().SetAsync(true)
            );



            Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");

            // Essentials is initialised before Forms so that its permission handling works once
            // OnRequestPermissionsResult forwards to it.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            FormsMaterial.Init(this, savedInstanceState);
            LoadApplication(new App());
            // The toolbar view exists only after LoadApplication has inflated the Forms layout, so
            // it is fetched afterwards.
            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);

            // getLocationPermission is async void and is not awaited. The notification channel is
            // created while the settings check is still pending.
            getLocationPermission();
            CreateNotificationChannel();

            // Session events are sent only when an employee id is stored. Before sign-in, nothing
            // is tracked.
            if (!string.IsNullOrWhiteSpace(CareWorker.Utils.Settings.EmployeUUID))
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Session Start");
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Every result is handed to Essentials first so its own permission requests can
            // complete, whatever the code.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            if (requestCode == REQUEST_CAMERA)
            {
                // These requests ask for exactly one permission. Anything other than a single
                // Granted entry, including an empty array from a cancelled dialog, counts as
                // refused.
                if (grantResults.Length != 1 || grantResults[0] != Permission.Granted)
                {
                    Toast.MakeText(this, "Permission not granted", ToastLength.Short).Show();

                }
                // Storage is asked for next whether or not the camera was granted. This finishes
                // the camera-then-storage chain started by checksCameraPermission.
                checkExternalStorage();
            }

            if (requestCode == EXTERNAL_STORAGE)
            {
                if (grantResults.Length != 1 || grantResults[0] != Permission.Granted)
                {
                    Toast.MakeText(this, "Permission not granted", ToastLength.Short).Show();

                }

            }
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Code 0 expects the image to be on disk already, in the external Pictures folder,
            // named App.ImageIdToSave plus the JPEG suffix. For example, an id "abc" gives
            // "abc.JPEG" if the constant prints as JPEG.
            if (requestCode == 0)
            {
                if ((resultCode == Result.Ok))
                {
                    // The decoding runs off the UI thread. HandleBitmap's MessagingCenter message
                    // is therefore sent from a worker thread in this branch.
                    Task.Run(() =>
                    {
                        if (App.ImageIdToSave != null)
                        {
                            Java.IO.File imageDir = ActivityContext.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures);
                            var file = System.IO.Path.Combine(imageDir.AbsolutePath, App.ImageIdToSave + "." + FileFormat_Enum.JPEG);

                            if (System.IO.File.Exists(file))
                            {
                                Java.IO.File newFile = new Java.IO.File(imageDir, (App.ImageIdToSave + "." + FileFormat_Enum.JPEG));

                                Android.Net.Uri selectedImage = Android.Net.Uri.FromFile(newFile);

                                // EXIF is read from the file path on disk, not from the Uri, to
                                // get the rotation.
                                ExifInterface exif = new ExifInterface(file);

                                int rotatedegree = GetRotation(exif);
                                var imageToADD = App.ImageIdToSave + "." + FileFormat_Enum.JPEG;
                                // HandleBitmap has no awaits inside, so it runs to completion
                                // within this task even though the returned Task is ignored.
                                var handle = HandleBitmap(selectedImage, rotatedegree, imageToADD);
                            }
                        }
                    });
                }
            }
            else if (requestCode == 1)
            {
                if (resultCode == Result.Ok)
                {
                    // Code 1 takes a content Uri in data.Data. Without one, or without an image
                    // id, nothing is decoded or sent.
                    if (data.Data != null)
                    {
                        Uri selectedImage = data.Data;
                        string imageToADD = null;
                        if (App.ImageIdToSave != null)
                        {
                            imageToADD = App.ImageIdToSave + "." + FileFormat_Enum.JPEG;
                            // A null path leaves exif null. GetRotation then catches the resulting
                            // exception and returns 0, so the image is used unrotated.
                            string path = GetPathToImage(selectedImage);
                            ExifInterface exif = path == null ? null : new ExifInterface(path);
                            int rotatedegree = GetRotation(exif);
                            HandleBitmap(selectedImage, rotatedegree, imageToADD);
                        }

                    }
                }

            }
        }
        private void CreateNotificationChannel()
        {


            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                // Notification channels are new in API 26 (and not a part of the
                // support library). There is no need to create a notification
                // channel on older versions of Android.
                return;
            }

            var name = Resources.GetString(Resource.String.channel_name);
            var description = GetString(Resource.String.channel_description);

            // Creating a channel whose id already exists does not add a second one, so running
            // this on every create is harmless.
            var channel = new NotificationChannel("notification", name, NotificationImportance.Default)
            {
                Description = description
            };

            var notificationManager = (NotificationManager)GetSystemService(Android.Content.Context.NotificationService);
            notificationManager.CreateNotificationChannel(channel);



        }
        /// <summary>
        /// This checks whether device location settings meet a balanced-power request every 60 s,
        /// with a 50 s fastest interval. It asks the system to show a fix-it dialog if they do not.
        /// All exceptions are swallowed, so failure leaves no trace.
        /// </summary>
        public async void getLocationPermission()
        {
            long UPDATE_INTERVAL = 60 * 1000;  /* 60 secs */
            long FASTEST_INTERVAL = 50000; /* 50 secs */

            try
            {
                GoogleApiClient googleApiClient = new GoogleApiClient.Builder(this)
                    .AddApi(LocationServices.API)
                    .Build();
                // Connect returns before the connection completes. The settings check below is
                // issued on the same client right away.
                googleApiClient.Connect();

                LocationRequest locationRequest = LocationRequest.Create()
                   .SetPriority(LocationRequest.PriorityBalancedPowerAccuracy)
                   .SetInterval(UPDATE_INTERVAL)
                   .SetFastestInterval(FASTEST_INTERVAL); 
                LocationSettingsRequest.Builder builder = new LocationSettingsRequest.Builder()
                   .AddLocationRequest(locationRequest);
                // SetAlwaysShow(false) lets the resolution dialog offer a "never" choice.
                builder.SetAlwaysShow(false);
                LocationSettingsResult result = await LocationServices.SettingsApi.CheckLocationSettingsAsync(googleApiClient, builder.Build());
                
                if (result.Status.StatusCode == LocationSettingsStatusCodes.ResolutionRequired)
                {
                    // The system dialog reports back to OnActivityResult with code 701, which
                    // falls through both of its branches.
                    result.Status.StartResolutionForResult(this, 701);

                }
            }
            catch (System.Exception e)
            { }            
            
        }
        /// <summary>
        /// This asks for the camera first and storage second, one request at a time: while the
        /// camera request is pending, storage is asked when its result comes back.
        /// </summary>
        public void checksCameraPermission()
        {
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                Log.Debug("MyApp", "SDK >= 23");
                // CheckSelfPermission returns 0 for granted, so any other value means the camera
                // still has to be asked for.
                if ((int)CheckSelfPermission(Android.Manifest.Permission.Camera) != 0)
                {
                    Log.Debug("MyApp", "Request permission");
                    ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.Camera }, REQUEST_CAMERA);

                    // Right after a request, this is false both on a first ask and after "don't
                    // ask again", so the toast appears in both cases.
                    if (!ShouldShowRequestPermissionRationale(Android.Manifest.Permission.Camera))
                    {
                        Toast.MakeText(this, "You need to allow camera permission", ToastLength.Short).Show();
                    }
                    return;
                }
            }
            checkExternalStorage();
        }

        public void checkExternalStorage()
        {
            // Below API 23, permissions are granted at install time, so nothing is requested.
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                Log.Debug("MyApp", "SDK >= 23");
                if ((int)CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage) != 0)
                {
                    Log.Debug("MyApp", "Request permission");
                    ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.WriteExternalStorage }, EXTERNAL_STORAGE);

                    if (!ShouldShowRequestPermissionRationale(Android.Manifest.Permission.WriteExternalStorage))
                    {
                        Toast.MakeText(this, "You need to allow camera permission", ToastLength.Short).Show();
                    }

                }
            }
        }

        // This gets the file path for the image selected.
        private string GetPathToImage(Android.Net.Uri uri)
        {
            string doc_id = "";
            // This reads column 0 of the first row of the picked Uri's own query and keeps the
            // text after the last colon. For example, "image:42" gives "42". A value with no colon
            // is kept whole, because LastIndexOf returns -1 and -1 + 1 is 0.
            using (var c1 = ContentResolver.Query(uri, null, null, null, null))
            {
                c1.MoveToFirst();
                string document_id = c1.GetString(0);
                doc_id = document_id.Substring(document_id.LastIndexOf(":") + 1);
            }

            string path = null;

            // The projection contains the columns we want to return in our query.
            string selection = MediaStore.Images.Media.InterfaceConsts.Id + " =? ";
            // The extracted id is matched against MediaStore's Id column to find the row holding
            // the file path in its Data column.
            using (var cursor = ContentResolver.Query(MediaStore.Images.Media.ExternalContentUri, null, selection, new string[] { doc_id }, null))
            {
                // A null or empty cursor returns a null path; the caller then reads no EXIF data
                // and GetRotation gives 0.
                if (cursor == null || !cursor.MoveToFirst()) return path;
                var columnIndex = cursor.GetColumnIndexOrThrow(MediaStore.Images.Media.InterfaceConsts.Data);
                cursor.MoveToFirst();
                path = cursor.GetString(columnIndex);
            }
            return path;
        }

        public int GetRotation(Android.Media.ExifInterface exif)
        {
            try
            {
                // A missing orientation tag reads as Normal, and Normal maps to 0.
                var orientation = (Android.Media.Orientation)exif.GetAttributeInt(Android.Media.ExifInterface.TagOrientation, (int)Android.Media.Orientation.Normal);

                // Only the three pure rotations give a non-zero angle. Mirrored or transposed
                // orientations fall to the default and return 0.
                switch (orientation)
                {
                    case Android.Media.Orientation.Rotate90:
                        return 90;
                    case Android.Media.Orientation.Rotate180:
                        return 180;
                    case Android.Media.Orientation.Rotate270:
                        return 270;
                    default:
                        return 0;
                }
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e);
                return 0;
            }
        }

        public async Task HandleBitmap(Uri uri, int orientation, string imageId)
        {


            try
            {
                // The bitmap is decoded from the Uri through the content resolver. This works for
                // both the file Uri from code 0 and the content Uri from code 1.
                Bitmap source = MediaStore.Images.Media.GetBitmap(ContentResolver, uri);

                Bitmap rotatedBitmap = null;
                if (source != null)
                {
                    //Rotate image if required.
                    Matrix matrix = new Matrix();
                    // PreRotate by the EXIF angle turns the pixels upright. For example, 90 swaps
                    // the output width and height.
                    if (orientation != 0)
                    {
                        matrix.PreRotate(orientation);
                    }

                    System.Console.WriteLine("About to rotate");
                    // CreateBitmap with the full source size and filtering on applies the matrix.
                    // An angle of 0 gives an unrotated bitmap.
                    rotatedBitmap = Bitmap.CreateBitmap(source, 0, 0, source.Width, source.Height, matrix, true);


                    //Convert to byte array            
                    var stream = new System.IO.MemoryStream();

                    System.Console.WriteLine("About to compress");
                    // Quality 50 trades size for detail. The same setting is used when saving to
                    // disk.
                    rotatedBitmap.Compress(Bitmap.CompressFormat.Jpeg, 50, stream);

                    System.Console.WriteLine("About to convert to byte array");
                    byte[] fileBytes = stream.ToArray();

                    System.Console.WriteLine("About to send Image back to UI");
                    // Without an image id, the bytes are still sent but no file is written.
                    if (imageId != null && imageId != "")
                    {
                        SavePictureToDisk(rotatedBitmap, imageId);
                    }
                    // The byte array is the message sender. Subscribers to "ImageSelected" must
                    // subscribe with byte[] as the sender type to receive it.
                    MessagingCenter.Send(fileBytes, "ImageSelected");



                }
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e);
            }


        }

        public void SavePictureToDisk(Bitmap source, string imageName)
        {
            try
            {
                // The write runs on a separate task, and this method returns before the file
                // exists.
                Task.Run(() =>
                {

                    Java.IO.File imageDir = ActivityContext.GetExternalFilesDir(Environment.DirectoryPictures);
                    var file = System.IO.Path.Combine(imageDir.AbsolutePath, imageName);

                    // An existing file is deleted first because FileMode.OpenOrCreate does not
                    // truncate. Without the delete, a shorter new JPEG would leave old bytes at
                    // the end.
                    if (System.IO.File.Exists(file))
                    {
                        System.IO.File.Delete(file);
                    }

                    using (var os = new System.IO.FileStream(file, System.IO.FileMode.OpenOrCreate))
                    {
                        source.Compress(Bitmap.CompressFormat.Jpeg, 50, os);
                        os.Close();
                    }

                    System.Console.WriteLine("Saved photo");
                });
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e);
            }


        }
        protected override void OnPause()
        {

            // Leaving the foreground starts the lock timer. OnResume stops it, so the PIN page is
            // pushed only after the app has stayed away.
            InactivityHandler.Start(this);

            System.Console.WriteLine("On Pause Called");
            base.OnPause();

            if (!string.IsNullOrWhiteSpace(CareWorker.Utils.Settings.EmployeUUID))
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "App in background");
            }
        }

        protected override void OnDestroy()
        {
            // The home-page flag is reset so that the next OnCreate and the home page start from
            // the first-time state.
            CareWorker.Views.Home.HomePage.firstTime = true;
            InactivityHandler.Stop();
            System.Console.WriteLine("On Destroyed Called");

            if (!string.IsNullOrWhiteSpace(CareWorker.Utils.Settings.EmployeUUID))
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Session End");
            }
            base.OnDestroy();
        }
        protected override void OnStop()
        {
            // Stopping here as well as in OnResume means a stopped app does not fire the timer.
            // Stop does nothing when Start was never called.
            InactivityHandler.Stop();

            System.Console.WriteLine("On Stop Called");
            if (!string.IsNullOrWhiteSpace(CareWorker.Utils.Settings.EmployeUUID))
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Session End");
            }
            base.OnStop(); 
        }
        protected override void OnResume()
        {
            try
            {

                // The lock timer is stopped before anything else so a resume inside the minute
                // does not trigger the PIN page.
                InactivityHandler.Stop();

                System.Console.WriteLine("On Resume Called");




                if (!string.IsNullOrWhiteSpace(CareWorker.Utils.Settings.EmployeUUID))
                {
                    Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "App Resume from Background");
                }
                base.OnResume();

                // Each resume starts the SMS Retriever and registers a receiver with the local
                // broadcast manager for the SMS_RECEIVED action. The same receiver also listens
                // for the retriever task's completion.
                var smsReceiver = new SMSBroadcastReceiver();
                SmsRetrieverClient client = SmsRetriever.GetClient(this);
                Android.Gms.Tasks.Task task = client.StartSmsRetriever();
                task.AddOnCompleteListener(this, smsReceiver);
                LocalBroadcastManager.GetInstance(this)
                  .RegisterReceiver(smsReceiver, new IntentFilter("android.provider.Telephony.SMS_RECEIVED"));
            }
            catch (System.Exception ex)
            {
                Log.Debug("Caregiver OnResume", ex.Message);

                if (!string.IsNullOrWhiteSpace(CareWorker.Utils.Settings.EmployeUUID))
                {
                    // Exceptions are reported with their stack trace and message. When no employee
                    // id is stored, the literal "OnResume" stands as the user id.
                    Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties().Add("Exception ", ex.StackTrace).Add("Exception Message ", ex.Message).Add("Exception Class ", "MainActivity"));
                }
                else
                {
                    Segment.Analytics.Client.Track("OnResume", "Exception", new Segment.Model.Properties().Add("Exception ", ex.StackTrace).Add("Exception Message ", ex.Message).Add("Exception Class ", "MainActivity"));
                }

            }

        }

        protected override void OnRestart()
        {
            System.Console.WriteLine("On Restart Called");
            base.OnRestart();
        }

        /// <summary>
        /// Holds a single static timer shared by all callers. Start replaces it with a new one, and
        /// Stop disables whichever one is current.
        /// </summary>
        public static class InactivityHandler
        {
            private static System.Timers.Timer inactivityTimer;
            public static PackageManager PackageManager { private set; get; }

            public static void Start(Activity activity)
            {
                inactivityTimer = new System.Timers.Timer();
                // The interval is one minute. System.Timers.Timer repeats by default, so Elapsed
                // fires each minute until Stop.
                inactivityTimer.Interval = System.TimeSpan.FromMinutes(1).TotalMilliseconds;
                // On each tick, the PIN page is pushed unless it is already marked locked or the
                // root page is titled "SplashPage". A MainPage that is not a NavigationPage
                // throws, and the exception is swallowed.
                inactivityTimer.Elapsed += (sender, e) =>
                {
                    System.Console.WriteLine("App will enter foreground or user is in-active");
                    try
                    {
                        // To Show Lock Screen if User is in Active
                        if (CareWorker.Views.LockScreen.PinAuthPage.isLocked == false)
                        {
                            var nav = (NavigationPage)Xamarin.Forms.Application.Current.MainPage;
                            if (!((ContentPage)nav.RootPage).Title.Equals("SplashPage"))
                            {
                                nav.Navigation.PushAsync(new CareWorker.Views.LockScreen.PinAuthPage());
                                CareWorker.Views.LockScreen.PinAuthPage.isLocked = true;
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                    }
                };
                var packageManager = PackageManager;
                inactivityTimer.Enabled = true;

                // Because Enabled was just set, this block always runs. When a lock password is
                // set, the PIN page is pushed immediately, without waiting for the first tick.
                if (inactivityTimer.Enabled == true)
                {
                    // To Show Lock Screen if Password is enable
                    try
                    {
                        // An empty LockPassword means no PIN is configured, so the immediate lock
                        // is skipped and only the timer can lock.
                        if (!CareWorker.Utils.Settings.LockPassword.Equals("") && !CareWorker.Views.LockScreen.PinAuthPage.isLocked)
                        {
                            var nav = (NavigationPage)Xamarin.Forms.Application.Current.MainPage;
                            if (!((ContentPage)nav.RootPage).Title.Equals("SplashPage"))
                            {
                                nav.Navigation.PushAsync(new CareWorker.Views.LockScreen.PinAuthPage());
                                CareWorker.Views.LockScreen.PinAuthPage.isLocked = true;
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                    }
                }
            }


            public static void Stop()
            {
                if (inactivityTimer == null)
                {
                    return;
                }

                // The timer is disabled and stopped but kept, so a later Start replaces it.
                inactivityTimer.Enabled = false;
                inactivityTimer.Stop();
            }
        }
    }
}
