/*
 * Builds one send intent from a title, a message, an optional link and an optional file, then
 * opens the system chooser for it.
 */
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using CareWorker.Interfaces;

namespace CareWorker.Droid.Dependencies
{
    /// <summary>The share sheet: the message and link as text, with the file attached when it is one.</summary>
    public class Share : IShare
    {
        public Task Show(string title, string message, string link, string filePath)
        {
            Context context = MainActivity.ActivityContext;
            var intent = new Intent(Intent.ActionSend);
            intent.SetType("text/plain");
            intent.PutExtra(Intent.ExtraSubject, title);
            // The link goes after a single space, so message "Join" with link L gives "Join L";
            // with no link the message is sent as it is.
            intent.PutExtra(Intent.ExtraText, string.IsNullOrEmpty(link) ? message : message + " " + link);
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                intent.SetType("image/*");
                intent.PutExtra(Intent.ExtraStream, Android.Net.Uri.FromFile(new Java.IO.File(filePath)));
                intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            }
            context.StartActivity(Intent.CreateChooser(intent, title).AddFlags(ActivityFlags.NewTask));
            // Completes at once and does not wait for the user to pick a target.
            return Task.CompletedTask;
        }
    }
}
