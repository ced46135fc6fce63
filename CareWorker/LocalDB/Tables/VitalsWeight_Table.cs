/*
 * Holds a single weight reading for an appointment, with its id, action type and token, as strings
 * that Json.NET writes under the keys named in the JsonProperty attributes. The weight carries no
 * unit and is not parsed, so a value such as "70" means whatever unit the filling code uses. Apart
 * from the measurement key, its shape matches the temperature, respiration and pulse classes.
 */
using Newtonsoft.Json;

namespace CareWorker.LocalDB.Tables
{
    public class VitalsWeight_Table
    {
        private string weight { get; set; }
        private string actionType { get; set; }
        private string appointmentId { get; set; }
        private string jwtToken { get; set; }
        private string id { get; set; }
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
        [JsonProperty(PropertyName = "weight")]
        public string Weight
        {
            get { return weight; }
            set { weight = value; }
        }
        [JsonProperty(PropertyName = "actionType")]
        public string ActionType
        {
            get { return actionType; }
            set { actionType = value; }
        }
        [JsonProperty(PropertyName = "jwtToken")]
        public string JwtToken
        {
            get { return jwtToken; }
            set { jwtToken = value; }
        }

    }
}
