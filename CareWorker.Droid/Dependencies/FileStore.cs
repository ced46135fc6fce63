using System.IO;
using System.Threading.Tasks;
using CareWorker.Data;
using CareWorker.Interfaces;

namespace CareWorker.Droid.Dependencies
{
    /// <summary>
    /// Files in the app's private files folder (signatures saved offline, the voice recording),
    /// and their upload to the blob store, which returns the blob name.
    /// </summary>
    public class FileStore : IFileStore
    {
        static string Folder => Android.App.Application.Context.FilesDir.AbsolutePath;

        /// <summary>The picture shared with an invitation: the app icon, copied into the files folder.</summary>
        public string GetFilePath()
        {
            var path = Path.Combine(Folder, "careworker_share.png");
            if (!File.Exists(path))
                using (var icon = Android.App.Application.Context.Resources.OpenRawResource(CareWorker.Droid.Resource.Mipmap.icon))
                using (var file = File.Create(path))
                    icon.CopyTo(file);
            return path;
        }

        public Task<string> Get_SavePath(string fileName, MemoryStream stream)
        {
            var path = Path.Combine(Folder, Path.GetFileName(fileName));
            File.WriteAllBytes(path, stream.ToArray());
            return Task.FromResult(path);
        }

        public Task<string> Get_SavedFileStream(string fileName) => Upload(fileName);

        /// <summary>The recorder's file, e.g. "CgVoiceapt-3001.3gpp" (AudioRecorder writes it in the same folder).</summary>
        public Task<string> Get_VoiceFileStream(string fileName) => Upload(fileName);

        static async Task<string> Upload(string fileName)
        {
            using (var stream = File.OpenRead(Path.Combine(Folder, Path.GetFileName(fileName))))
            {
                return await BlobContainer.Instance.UploadSignatureAsync(stream, Path.GetExtension(fileName));
            }
        }
    }
}
