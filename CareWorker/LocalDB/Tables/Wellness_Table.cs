/*
 * Holds intake details for one appointment, namely water, meal, coffee, tea and juice, each as a
 * string, plus an id and a token. The JsonProperty attributes on the public properties set the
 * JSON keys, and Json.NET ignores the private auto-properties used as storage. Amounts are neither
 * parsed nor given units, so a water value of "2" means whatever unit the filling code chose.
 */
using Newtonsoft.Json;


namespace CareWorker.LocalDB.Tables
{
    public class Wellness_Table
    {
        private string appointmentId { get; set; }
        private string jwtToken { get; set; }
        private string id { get; set; }
        /// <summary>
        /// Only water uses a Value suffix in its key (waterValue), while the drinks and the meal
        /// use bare names. Code that builds these keys must list each one rather than derive them
        /// from a single pattern.
        /// </summary>
        private string waterValue { get; set; }
        private string meal { get; set; }
        private string coffee { get; set; }
        private string tea { get; set; }
        private string juice { get; set; }
        [JsonProperty(PropertyName = "jwtToken")]
        public string JwtToken
        {
            get { return jwtToken; }
            set { jwtToken = value; }
        }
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
        [JsonProperty(PropertyName = "waterValue")]
        public string WaterValue
        {
            get { return waterValue; }
            set { waterValue = value; }
        }
        [JsonProperty(PropertyName = "meal")]
        public string Meal
        {
            get { return meal; }
            set { meal = value; }
        }
        [JsonProperty(PropertyName = "coffee")]
        public string Coffee
        {
            get { return coffee; }
            set { coffee = value; }
        }
        [JsonProperty(PropertyName = "tea")]
        public string Tea
        {
            get { return tea; }
            set { tea = value; }
        }
        [JsonProperty(PropertyName = "juice")]
        public string Juice
        {
            get { return juice; }
            set { juice = value; }
        }
    }
}
