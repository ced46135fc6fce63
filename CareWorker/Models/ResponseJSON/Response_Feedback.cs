/*
 * Feedback reply: a code, a message and an array of attachments under the property attechment,
 * each one a url with a tag.
 */
using System.Net.Http;
using System.Runtime.CompilerServices;


namespace CareWorker.Models.ResponseJSON
{
    public class JsonResponseFeedbackData
    {
        public string ResponseCode { get; set; }

        public string ResponseMessage { get; set; }

        public AttachmentList[] attechment { get; set; }
    }

    public class AttachmentList
    {
        public string url { get; set; }

        public string tag { get; set; }
    }

}
