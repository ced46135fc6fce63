/*
 * Holds extra details tied to one appointment, such as expenses, miles, comments, a work-safe
 * value and a reason. Each is a string that Json.NET maps to a JSON key through the attributed
 * public properties. Numeric-looking values are kept as text, so any arithmetic happens wherever
 * the strings are parsed.
 */
using Newtonsoft.Json;

namespace CareWorker.LocalDB.Tables
{
    public class OtherComments_Table
    {
        private string id { get; set; }
        private string appointmentId { get; set; }
        private string expenses { get; set; }
        private string comments { get; set; }
        private string workSafe { get; set; }
        /// <summary>
        /// Miles and expenses accept any text, including empty or null. No unit or number format is
        /// enforced here.
        /// </summary>
        private string miles { get; set; }
        private string reason { get; set; }
        [JsonProperty(PropertyName = "appointmentId")]
        public string AppointmentId
        {
            get { return appointmentId; }
            set { appointmentId = value; }
        }
        [JsonProperty(PropertyName = "expenses")]
        public string Expenses
        {
            get { return expenses; }
            set { expenses = value; }
        }
        [JsonProperty(PropertyName = "id")]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        [JsonProperty(PropertyName = "comments")]
        public string Comments
        {
            get { return comments; }
            set { comments = value; }
        }
        [JsonProperty(PropertyName = "workSafe")]
        public string WorkSafe
        {
            get { return workSafe; }
            set { workSafe = value; }
        }
        [JsonProperty(PropertyName = "miles")]
        public string Miles
        {
            get { return miles; }
            set { miles = value; }
        }
        [JsonProperty(PropertyName = "reason")]
        public string Reason
        {
            get { return reason; }
            set { reason = value; }
        }

    }
}
