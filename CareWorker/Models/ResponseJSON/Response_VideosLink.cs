/*
 * Wraps a code, a message and an array of video entries. Each entry stores its link, title,
 * description, uploader, upload time and duration as strings.
 */
namespace CareWorker.Models.ResponseJSON
{
   public class Response_VideosLink
    {


        public string responseCode { get; set; }
        public string responseMessage { get; set; }
        public GetVideoLinks[] list { get; set; }

    }
    public class GetVideoLinks
    {

        public string videoLink { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string uploadedBy { get; set; }
        public string uploadedOn { get; set; }
        public string videoDuration { get; set; }
    }
}
