/*
 * Carries one blood-glucose entry tied to an appointment, holding the reading, an action type, an
 * id and a token value as strings behind JSON-attributed public properties.
 */
namespace CareWorker.LocalDB.Tables
{
    public class BloodGlucose_Table
    {
        /// <summary>
        /// The backing members are private auto-properties without attributes, so Newtonsoft's
        /// default resolver skips them. Each value is therefore written once, under its public
        /// property's key.
        /// </summary>
        private string appointmentId { get; set; }
        private string jwtToken { get; set; }
        private string id { get; set; }
        private string actionType { get; set; }
        private string bloodGlucose { get; set; }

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

        [Newtonsoft.Json.JsonProperty(PropertyName = "jwtToken")]
        public string JwtToken
        {
            get { return jwtToken; }
            set { jwtToken = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "actionType")]
        public string ActionType
        {
            get { return actionType; }
            set { actionType = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "bloodGlucose")]
        public string BloodGlucose
        {
            get { return bloodGlucose; }
            set { bloodGlucose = value; }
        }

        public BloodGlucose_Table()
        { }
    }

}
