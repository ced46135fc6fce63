using CareWorker.Models.OtherModels;
using CareWorker.Utils;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CareWorker.Interfaces
{
    // The platform services the pages get from DependencyService; the Android head implements them.

    public interface IToolbarItemBadgeService
    {
        void SetBadge(Page Page, ToolbarItem item, string value, Color backgroundColor, Color textColor);
    }

    public interface IMyLocation
    {
        void Start_ClockInLocation();
        void Stop_ClockInLocation();
    }

    public interface IAppVersionProvider
    {
        /// <summary>
        /// Profile_Complete compares AppVersion with the server's version as an exact string, so
        /// its format must match what the server returns.
        /// </summary>
        string AppVersion { get; }
        string BuildNumber { get; }
    }

    /// <summary>
    /// GetLocationStatus is true when the device's location is switched off.
    /// </summary>
    public interface ICheck_LocationAccess
    {
        bool GetLocationStatus();
    }

    public interface IFileStore
    {
        string GetFilePath();
        Task<string> Get_SavePath(string fileName, MemoryStream stream);
        Task<string> Get_SavedFileStream(string fileName);
        Task<string> Get_VoiceFileStream(string fileName);
    }

    public interface ISelectContacts
    {
        Task<List<ContactModel>> GetMobileContacts();
    }

    public interface IAudioRecorder
    {
        void StartRecording(string fileName);
        void StopRecording(string fileName);
        void PlayRecording();
        void ResetRecording();
    }

    public interface IRateYourApp
    {
        void RateMyApp();
    }

    public interface IShare
    {
        Task Show(string title, string message, string link, string filePath);
    }

    public interface ImagePicker
    {
        /// <summary>
        /// Android callers pass JPEG and a new file name. iOS callers use BringUpPhotoGallery and
        /// BringUpCamera instead, which take no arguments.
        /// </summary>
        void LaunchGallery(FileFormat_Enum fileType, string imageId);
        void LaunchCamera(FileFormat_Enum fileType, string imageId);
        void BringUpPhotoGallery();
        void BringUpCamera();
    }
}
