/*
 * Records pain readings for one visit, one string per body site, with left and right sites split
 * into separate values. Ids tie the record to a patient, an appointment, a client location and an
 * activity-pain entry. Each private auto-property backs a public property whose JsonProperty
 * attribute sets the JSON key, and Json.NET reads only those public members by default. No reading
 * is parsed, so the scale and format of each site value are decided by whoever fills it.
 */
using Newtonsoft.Json;

namespace CareWorker.LocalDB.Tables
{
    public class Pain_Table
    {
        /// <summary>
        /// Body-site values follow a name-plus-side pattern, such as elbowL and elbowR, while chest
        /// and back have no side. Adding a site needs both a backing store and an attributed public
        /// property, or the value never reaches the JSON.
        /// </summary>
        private string patientId { get; set; }
        private string elbowL { get; set; }
        private string shoulderL { get; set; }
        private string shoulderR { get; set; }
        private string elbowR { get; set; }
        private string chest { get; set; }
        private string handL { get; set; }
        private string handR { get; set; }
        private string kneeL { get; set; }
        private string kneeR { get; set; }
        private string footL { get; set; }
        private string footR { get; set; }
        private string back { get; set; }
        private string hipL { get; set; }
        private string hipR { get; set; }
        /// <summary>
        /// createdOn is held as a string rather than a date type, so this class imposes no date
        /// format or time zone on it.
        /// </summary>
        private string createdOn { get; set; }
        private string activityPainId { get; set; }
        private string appointmentId { get; set; }
        /// <summary>
        /// The token is serialized with the rest of the record, so it appears in the JSON for each
        /// pain entry.
        /// </summary>
        private string jwtToken { get; set; }
        private string id { get; set; }
        /// <summary>
        /// The ids are opaque strings. Nothing here checks that patientId, appointmentId and
        /// clientLocationId belong to the same visit.
        /// </summary>
        private string clientLocationId { get; set; }
        [JsonProperty(PropertyName = "clientLocationId")]
        public string ClientLocationId
        {
            get { return clientLocationId; }
            set { clientLocationId = value; }
        }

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
        [JsonProperty(PropertyName = "patientId")]
        public string PatientId
        {
            get { return patientId; }
            set { patientId = value; }
        }
        [JsonProperty(PropertyName = "elbowL")]
        public string ElbowL
        {
            get { return elbowL; }
            set { elbowL = value; }
        }
        [JsonProperty(PropertyName = "shoulderL")]
        public string ShoulderL
        {
            get { return shoulderL; }
            set { shoulderL = value; }
        }
        [JsonProperty(PropertyName = "shoulderR")]
        public string ShoulderR
        {
            get { return shoulderR; }
            set { shoulderR = value; }
        }
        [JsonProperty(PropertyName = "elbowR")]
        public string ElbowR
        {
            get { return elbowR; }
            set { elbowR = value; }
        }
        [JsonProperty(PropertyName = "chest")]
        public string Chest
        {
            get { return chest; }
            set { chest = value; }
        }
        [JsonProperty(PropertyName = "handL")]
        public string HandL
        {
            get { return handL; }
            set { handL = value; }
        }
        [JsonProperty(PropertyName = "handR")]
        public string HandR
        {
            get { return handR; }
            set { handR = value; }
        }
        [JsonProperty(PropertyName = "kneeL")]
        public string KneeL
        {
            get { return kneeL; }
            set { kneeL = value; }
        }
        [JsonProperty(PropertyName = "kneeR")]
        public string KneeR
        {
            get { return kneeR; }
            set { kneeR = value; }
        }
        [JsonProperty(PropertyName = "footL")]
        public string FootL
        {
            get { return footL; }
            set { footL = value; }
        }
        [JsonProperty(PropertyName = "footR")]
        public string FootR
        {
            get { return footR; }
            set { footR = value; }
        }
        [JsonProperty(PropertyName = "back")]
        public string Back
        {
            get { return back; }
            set { back = value; }
        }
        [JsonProperty(PropertyName = "hipL")]
        public string HipL
        {
            get { return hipL; }
            set { hipL = value; }
        }
        [JsonProperty(PropertyName = "hipR")]
        public string HipR
        {
            get { return hipR; }
            set { hipR = value; }
        }
        [JsonProperty(PropertyName = "createdOn")]
        public string CreatedOn
        {
            get { return createdOn; }
            set { createdOn = value; }
        }
        [JsonProperty(PropertyName = "activityPainId")]
        public string ActivityPainId
        {
            get { return activityPainId; }
            set { activityPainId = value; }
        }
        [JsonProperty(PropertyName = "id")]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }


    }
}
