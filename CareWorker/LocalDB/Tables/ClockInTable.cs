/*
 * Holds the values recorded for a clock-in against an appointment: position, session, patient,
 * client location, facility, agency, the check-in time, an override value and the care client's
 * identifier. Each public property wraps a private auto-property and is written under a same-named
 * camel-case JSON key. Its layout matches ClockOut_Table member for member, except for the in/out
 * names and the last member.
 */
namespace CareWorker.LocalDB.Tables
{
    public class ClockInTable
    {
        /// <summary>
        /// These private auto-properties carry no attributes, so Newtonsoft's default resolver
        /// ignores them. Only the public properties below reach the JSON.
        /// </summary>
        private string id { get; set; }
        private string appointmentId { get; set; }
        /// <summary>
        /// The position arrives as two strings, so checking distance or range first needs a numeric
        /// parse.
        /// </summary>
        private string inLatitude { get; set; }
        private string inLongitude { get; set; }
        private string sessionId { get; set; }
        private string patientId { get; set; }
        private string clientLocationId { get; set; }
        /// <summary>
        /// checkInTime is text with no format enforced, so comparing it with a clock-out time needs
        /// a parse.
        /// </summary>
        private string checkInTime { get; set; }
        private string facilityId { get; set; }
        private string checkedBy { get; set; }
        private string agencyUUID { get; set; }
        /// <summary>
        /// The override is stored as a string, and nothing here parses or validates it.
        /// </summary>
        private string clockInOverRule { get; set; }
        /// <summary>
        /// ClockOut_Table ends with caregiverUUID, but this record ends with careClientUUID. Beyond
        /// members such as AppointmentId and SessionId, the two records do not share an identifier.
        /// </summary>
        private string careClientUUID { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "id")]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "appointmentId")]
        public string AppointmentId
        {
            get { return appointmentId; }
            set { appointmentId = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "inLatitude")]
        public string InLatitude
        {
            get { return inLatitude; }
            set { inLatitude = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "inLongitude")]
        public string InLongitude
        {
            get { return inLongitude; }
            set { inLongitude = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "sessionId")]
        public string SessionId
        {
            get { return sessionId; }
            set { sessionId = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "patientId")]
        public string PatientId
        {
            get { return patientId; }
            set { patientId = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "clientLocationId")]
        public string ClientLocationId
        {
            get { return clientLocationId; }
            set { clientLocationId = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "checkInTime")]
        public string CheckInTime
        {
            get { return checkInTime; }
            set { checkInTime = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "facilityId")]
        public string FacilityId
        {
            get { return facilityId; }
            set { facilityId = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "checkedBy")]
        public string CheckedBy
        {
            get { return checkedBy; }
            set { checkedBy = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "agencyUUID")]
        public string AgencyUUID
        {
            get { return agencyUUID; }
            set { agencyUUID = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "clockInOverRule")]
        public string ClockInOverRule
        {
            get { return clockInOverRule; }
            set { clockInOverRule = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "careClientUUID")]
        public string CareClientUUID
        {
            get { return careClientUUID; }
            set { careClientUUID = value; }
        }

        /// <summary>
        /// The empty constructor lets Newtonsoft instantiate the record, and it leaves all members
        /// null.
        /// </summary>
        public ClockInTable()
        { }
    }

}
