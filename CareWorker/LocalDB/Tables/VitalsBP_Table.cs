/*
 * Holds one blood pressure reading for an appointment as two separate strings, plus id, action
 * type and token. The JSON keys come from the attributes on the public properties. No parsing or
 * ordering rule is applied, so the caller must split a reading such as 120 over 80 itself.
 */
using Newtonsoft.Json;

namespace CareWorker.LocalDB.Tables
{
    public class VitalsBP_Table
    {
        /// <summary>
        /// The pair becomes two JSON keys, not one combined value: 120 over 80 is stored as
        /// highBloodPressure "120" and lowBloodPressure "80". Nothing here checks that the high
        /// value exceeds the low one.
        /// </summary>
        private string highBloodPressure { get; set; }
        private string lowBloodPressure { get; set; }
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
        [JsonProperty(PropertyName = "highBloodPressure")]
        public string HighBloodPressure
        {
            get { return highBloodPressure; }
            set { highBloodPressure = value; }
        }
        [JsonProperty(PropertyName = "lowBloodPressure")]
        public string LowBloodPressure
        {
            get { return lowBloodPressure; }
            set { lowBloodPressure = value; }
        }
        [JsonProperty(PropertyName = "jwtToken")]
        public string JwtToken
        {
            get { return jwtToken; }
            set { jwtToken = value; }
        }
        [JsonProperty(PropertyName = "actionType")]
        public string ActionType
        {
            get { return actionType; }
            set { actionType = value; }
        }

    }
}
