/*
 * Carries one notification as five string values for JSON conversion with Json.NET. Unlike most
 * sibling classes, it keeps each value in a plain private field rather than a private
 * auto-property. This makes no difference to the JSON, because only the attributed public
 * properties are read or written. The read flag is a string, not a bool.
 */
using Newtonsoft.Json;

namespace CareWorker.LocalDB.Tables
{
    public class NotificationTable
    {
        private string id;

        private string alert;
        private string emailID;
        private string flagRead;
        private string notifDate;

        [JsonProperty(PropertyName = "id")]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        [JsonProperty(PropertyName = "alert")]
        public string Alert
        {
            get { return alert; }
            set { alert = value; }
        }
        [JsonProperty(PropertyName = "flagRead")]
        public string FlagRead
        {
            get { return flagRead; }
            set { flagRead = value; }
        }
        [JsonProperty(PropertyName = "emailID")]
        public string EmailID
        {
            get { return emailID; }
            set { emailID = value; }
        }
        [JsonProperty(PropertyName = "notifDate")]
        public string NotifDate
        {
            get { return notifDate; }
            set { notifDate = value; }
        }
    }
}
