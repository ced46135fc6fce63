/*
 * Holds one pulse reading for an appointment, with its id, action type and token; the broad class
 * name covers only this single measurement. The values are strings mapped to JSON keys by the
 * public properties' attributes, and Json.NET ignores the private auto-properties that store them.
 * The pulse is not parsed or range-checked here.
 */
using Newtonsoft.Json;

namespace CareWorker.LocalDB.Tables
{
    public class Vitals_Table
    {
        private string actionType { get; set; }
        private string pulse { get; set; }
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
        [JsonProperty(PropertyName = "actionType")]
        public string ActionType
        {
            get { return actionType; }
            set { actionType = value; }
        }
        [JsonProperty(PropertyName = "pulse")]
        public string Pulse
        {
            get { return pulse; }
            set { pulse = value; }
        }
        [JsonProperty(PropertyName = "jwtToken")]
        public string JwtToken
        {
            get { return jwtToken; }
            set { jwtToken = value; }
        }

    }
}
