/*
 * Picks the image name to save and records it in App.ImageIdToSave, with Android falling back to
 * App.DefaultImageId when no name is given and other platforms returning the name or null.
 */
namespace CareWorker.Utils
{
    public class SaveImageName
    {
        public static string SetImageFileName(string fileName = null)
        {
            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
            {
                if (fileName != null)
                {
                    App.ImageIdToSave = fileName;
                }
                else
                {
                    App.ImageIdToSave = App.DefaultImageId;
                }
                return App.ImageIdToSave;
            }
            else
            {
                // Off Android a null name leaves App.ImageIdToSave as it was and the method
                // returns null.
                if (fileName != null)
                {
                    App.ImageIdToSave = fileName;
                    return fileName;
                }
            }
            return null;
        }
    }
}
