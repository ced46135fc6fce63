/*
 * Holds one free-text note for an appointment within a facility shift, along with the login
 * identifier it was recorded under.
 */
namespace CareWorker.LocalDB.Tables
{
    public class Fac_Client_Notes_Table
    {
        /// <summary>
        /// These private auto-properties carry no attributes, so default Newtonsoft serialization
        /// writes only the public properties.
        /// </summary>
        private string loginUUID { get; set; }
        private string appointmentID { get; set; }
        private string notes { get; set; }
        private string facilityShiftId { get; set; }
        private string id { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "id")]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// The key written here is "appointmentID" with a capital D, which differs in case from the
        /// "appointmentId" key the other record classes use.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "appointmentID")]
        public string AppointmentID
        {
            get { return appointmentID; }
            set { appointmentID = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "facilityShiftId")]
        public string FacilityShiftId
        {
            get { return facilityShiftId; }
            set { facilityShiftId = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "notes")]
        public string Notes
        {
            get { return notes; }
            set { notes = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "loginUUID")]
        public string LoginUUID
        {
            get { return loginUUID; }
            set { loginUUID = value; }
        }

        public Fac_Client_Notes_Table()
        { }
    }

}
