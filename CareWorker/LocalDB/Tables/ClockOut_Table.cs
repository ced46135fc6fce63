/*
 * Holds the values recorded for a clock-out against an appointment: exit position, session,
 * patient, client location, facility, agency, the check-out time, an override value and the
 * caregiver's identifier. Every member is a string behind a public property with a same-named
 * camel-case JSON key. Its layout matches ClockInTable, except for the out-prefixed names and the
 * final member.
 */
namespace CareWorker.LocalDB.Tables
{
    public class ClockOut_Table
    {
        /// <summary>
        /// The backing members are unattributed private auto-properties, so Newtonsoft's default
        /// settings serialize only the public properties. Each value appears once in the output.
        /// </summary>
        private string id { get; set; }
        private string appointmentId { get; set; }
        /// <summary>
        /// OutLatitude and OutLongitude are kept as text, so any numeric use, such as a distance
        /// check, requires parsing them first.
        /// </summary>
        private string outLatitude { get; set; }
        private string outLongitude { get; set; }
        private string sessionId { get; set; }
        private string patientId { get; set; }
        private string clientLocationId { get; set; }
        /// <summary>
        /// checkOutTime is an unformatted string, so any duration against the matching check-in
        /// time requires parsing both values.
        /// </summary>
        private string checkOutTime { get; set; }
        private string facilityId { get; set; }
        private string checkedBy { get; set; }
        private string agencyUUID { get; set; }
        /// <summary>
        /// The clock-out override is stored exactly as given, and this class neither parses nor
        /// checks it.
        /// </summary>
        private string clockOutOverRule { get; set; }
        /// <summary>
        /// This record carries caregiverUUID where ClockInTable carries careClientUUID, so the two
        /// records identify different parties in their last member.
        /// </summary>
        private string caregiverUUID { get; set; }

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

        [Newtonsoft.Json.JsonProperty(PropertyName = "outLatitude")]
        public string OutLatitude
        {
            get { return outLatitude; }
            set { outLatitude = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "outLongitude")]
        public string OutLongitude
        {
            get { return outLongitude; }
            set { outLongitude = value; }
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

        [Newtonsoft.Json.JsonProperty(PropertyName = "checkOutTime")]
        public string CheckOutTime
        {
            get { return checkOutTime; }
            set { checkOutTime = value; }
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

        [Newtonsoft.Json.JsonProperty(PropertyName = "clockOutOverRule")]
        public string ClockOutOverRule
        {
            get { return clockOutOverRule; }
            set { clockOutOverRule = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "caregiverUUID")]
        public string CaregiverUUID
        {
            get { return caregiverUUID; }
            set { caregiverUUID = value; }
        }

        /// <summary>
        /// The parameterless constructor is what Newtonsoft calls before filling properties, and
        /// any key missing from the JSON stays null.
        /// </summary>
        public ClockOut_Table()
        { }
    }

}
