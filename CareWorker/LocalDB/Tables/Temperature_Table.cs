/*
 * Holds a single temperature reading for an appointment, with its id, action type and token, all
 * as strings mapped to JSON keys by the JsonProperty attributes on the public properties. The
 * reading carries no unit and is neither parsed nor range-checked here, so the unit and format are
 * set by whichever code fills and reads it. The layout mirrors the respiration, pulse and weight
 * classes.
 */
using Newtonsoft.Json;

namespace CareWorker.LocalDB.Tables
{
    public class Temperature_Table
    {
        private string temperature { get; set; }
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
        [JsonProperty(PropertyName = "temperature")]
        public string Temperature
        {
            get { return temperature; }
            set { temperature = value; }
        }
        [JsonProperty(PropertyName = "jwtToken")]
        public string JwtToken
        {
            get { return jwtToken; }
            set { jwtToken = value; }
        }

    }
}
