/*
 * Holds a single respiration reading for an appointment, plus an id, an action type and a token.
 * All are strings that Json.NET maps to the JSON keys named in the attributes. The shape matches
 * the temperature, pulse and weight classes, differing only in the measurement key. actionType is
 * free text whose allowed values are not restricted here.
 */
using Newtonsoft.Json;

namespace CareWorker.LocalDB.Tables
{
    public class Respiration_Table
    {
        private string respirations { get; set; }
        private string appointmentId { get; set; }
        private string jwtToken { get; set; }
        private string id { get; set; }
        private string actionType { get; set; }
        [JsonProperty(PropertyName = "appointmentId")]
        public string AppointmentId
        {
            get { return appointmentId; }
            set { appointmentId = value; }
        }
        [JsonProperty(PropertyName = "id")]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        [JsonProperty(PropertyName = "actionType")]
        public string ActionType
        {
            get { return actionType; }
            set { actionType = value; }
        }
        [JsonProperty(PropertyName = "respirations")]
        public string Respirations
        {
            get { return respirations; }
            set { respirations = value; }
        }
        [JsonProperty(PropertyName = "jwtToken")]
        public string JwtToken
        {
            get { return jwtToken; }
            set { jwtToken = value; }
        }

    }
}
