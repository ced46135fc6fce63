/*
 * Wraps a code, a message and an array of past feedback records. Each record keeps its issue,
 * suggestion, likes, status, reply, agency and dates as plain strings.
 */
namespace CareWorker.Models.ResponseJSON
{
   public class Res_GetPastFeedback
    {

        public string responseCode { get; set; }
        public string responseMessage { get; set; }
        public Res_PastFeedback[] dataList { get; set; }
    }
    public class Res_PastFeedback
    {
        public string Issue { get; set; }
        public string Suggest { get; set; }
        public string Likes { get; set; }
        public string CreatedOn { get; set; }
        public string FeedbackResponse { get; set; }
        public string FeedbackStatus { get; set; }
        public string FeedbackFrom { get; set; }
        public string RepliedOn { get; set; }
        public string AgencyName { get; set; }
        /// <summary>
        /// attachments is a single string, separate from the url and tag pair type declared below.
        /// </summary>
        public string attachments { get; set; }

    }

    public class Res_PastFeed_Attachment
    {
        public string url { get; set; }
        public string tag { get; set; }
    }
}
