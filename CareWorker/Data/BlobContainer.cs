using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace CareWorker.Data
{
    /// <summary>
    /// Uploads pictures, signatures and recordings to the blob store under Constants.blobImgURI.
    /// Each upload gets a new name, which is returned; the callers append it to blobImgURI.
    /// </summary>
    public class BlobContainer
    {
        public static BlobContainer Instance { get; } = new BlobContainer();

        public Task<string> UploadFileAsync(Stream stream)
        {
            return UploadSignatureAsync(stream, ".jpg");
        }

        public async Task<string> UploadSignatureAsync(Stream stream, string extension)
        {
            string name = Guid.NewGuid().ToString("N") + extension;
            using (var client = new HttpClient())
            using (var content = new StreamContent(stream))
            {
                var response = await client.PutAsync(Constants.blobImgURI + name, content);
                response.EnsureSuccessStatusCode();
            }
            return name;
        }
    }
}
