/*
 * Keeps the feeding data for an appointment as one string, stored next to its id, rather than as
 * typed fields.
 */
namespace CareWorker.LocalDB.Tables
{
    public class FeedingRecords_Table
    {
        private string id { get; set; }
        private string appointmentId { get; set; }
        /// <summary>
        /// If this object is itself serialized, JsonString is written as one escaped JSON string
        /// value, not as a nested object, so a reader must deserialize it a second time.
        /// </summary>
        private string jsonString { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "appointmentId")]
        public string AppointmentId
        {
            get { return appointmentId; }
            set { appointmentId = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "id")]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "jsonString")]
        public string JsonString
        {
            get { return jsonString; }
            set { jsonString = value; }
        }

        public FeedingRecords_Table()
        { }
    }

}
