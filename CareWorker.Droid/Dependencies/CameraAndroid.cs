using Android.App;
using Android.Content;
using Android.Provider;
using CareWorker.Interfaces;
using CareWorker.Utils;

namespace CareWorker.Droid.Dependencies
{
    /// <summary>
    /// Opens the camera or the gallery. The answer comes back to MainActivity.OnActivityResult
    /// (request code 0 for the camera, 1 for the gallery), which sends the picture to the pages
    /// as the "ImageSelected" message.
    /// </summary>
    public class CameraAndroid : ImagePicker
    {
        const int RequestCamera = 0;
        const int RequestGallery = 1;

        /// <summary>The camera writes the photo where OnActivityResult looks for it:
        /// the app's external Pictures folder, as "&lt;App.ImageIdToSave&gt;.JPEG".</summary>
        public void LaunchCamera(FileFormat_Enum fileType, string imageId)
        {
            var activity = (MainActivity)MainActivity.ActivityContext;
            activity.checksCameraPermission();
            Java.IO.File imageDir = activity.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures);
            var photo = new Java.IO.File(imageDir, (App.ImageIdToSave ?? imageId) + "." + fileType);
            var intent = new Intent(MediaStore.ActionImageCapture);
            intent.PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile(photo));
            activity.StartActivityForResult(intent, RequestCamera);
        }

        public void LaunchGallery(FileFormat_Enum fileType, string imageId)
        {
            var activity = (Activity)MainActivity.ActivityContext;
            var intent = new Intent(Intent.ActionPick, MediaStore.Images.Media.ExternalContentUri);
            activity.StartActivityForResult(Intent.CreateChooser(intent, "Select Picture"), RequestGallery);
        }

        // Only the iOS branches of the pages call these.
        public void BringUpPhotoGallery() { }
        public void BringUpCamera() { }
    }
}
