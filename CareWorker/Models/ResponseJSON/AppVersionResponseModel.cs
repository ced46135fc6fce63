/*
 * Data holders for a version reply: a code, a message and an array of entries, each pairing a
 * version string with a URL.
 */
using System.Net.Http;

namespace CareWorker.Models.ResponseJSON
{
    public class AppVersionResponseModel
    {
        public string version { get; set; }
        public string appUrl { get; set; }
    }

    public class JsonResponse_AppVersion
    {
        public string ResponseCode { get; set; }
        public string ResponseMessage { get; set; }
        public AppVersionResponseModel[] dataList { get; set; }
    }
}
