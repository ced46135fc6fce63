/*
 * Records wellness details for one appointment: caregiver and client ids, an activity with its
 * status, sleep quality, overall mood, a tab name, and nine leisure-category values from Shopping
 * to Exercise. All are strings moved to and from JSON by Json.NET through the attributed public
 * properties, with private auto-properties as storage. The leisure categories reverse the usual
 * casing. Storage is PascalCase, the public properties are camelCase, and the JSON keys are
 * PascalCase again, unlike the camelCase keys of the other values.
 */
using Newtonsoft.Json;

namespace CareWorker.LocalDB.Tables
{
    public class Wellness_Activity_Table
    {
        /// <summary>
        /// caregiverUUID and careClientUUID are separate, independent strings that link the record
        /// to a caregiver and a client. No check ties them to each other or to appointmentId.
        /// </summary>
        private string caregiverUUID { get; set; }
        private string appointmentId { get; set; }
        private string jwtToken { get; set; }
        private string id { get; set; }
        private string careClientUUID { get; set; }
        private string activity { get; set; }
        private string activityStatus { get; set; }
        private string sleepQuality { get; set; }
        private string overAllMood { get; set; }
        private string tabName { get; set; }
        /// <summary>
        /// These private PascalCase stores share their exact names with the JSON keys. Json.NET's
        /// default contract skips private members without an attribute, so each key is produced
        /// once, from the public camelCase wrapper below, and does not clash with the store.
        /// </summary>
        private string Shopping { get; set; }
        private string Music { get; set; }
        private string Gaming { get; set; }
        private string Friends { get; set; }
        private string EatOut { get; set; }
        private string Travel { get; set; }
        private string TV { get; set; }
        private string Reading { get; set; }
        private string Exercise { get; set; }
        /// <summary>
        /// C# code reaches these values through the lowercase names, such as shopping and tV, while
        /// the JSON carries Shopping and TV. Searching the code for a JSON key such as TV therefore
        /// finds the attribute and the private store, not the property callers use.
        /// </summary>
        [JsonProperty(PropertyName = "Shopping")]
        public string shopping
        {
            get { return Shopping; }
            set { Shopping = value; }
        }
        [JsonProperty(PropertyName = "Music")]
        public string music
        {
            get { return Music; }
            set { Music = value; }
        }
        [JsonProperty(PropertyName = "Gaming")]
        public string gaming
        {
            get { return Gaming; }
            set { Gaming = value; }
        }
        [JsonProperty(PropertyName = "Friends")]
        public string friends
        {
            get { return Friends; }
            set { Friends = value; }
        }
        [JsonProperty(PropertyName = "EatOut")]
        public string eatOut
        {
            get { return EatOut; }
            set { EatOut = value; }
        }
        [JsonProperty(PropertyName = "Travel")]
        public string travel
        {
            get { return Travel; }
            set { Travel = value; }
        }
        [JsonProperty(PropertyName = "TV")]
        public string tV
        {
            get { return TV; }
            set { TV = value; }
        }
        [JsonProperty(PropertyName = "Reading")]
        public string reading
        {
            get { return Reading; }
            set { Reading = value; }
        }
        [JsonProperty(PropertyName = "Exercise")]
        public string exercise
        {
            get { return Exercise; }
            set { Exercise = value; }
        }
        /// <summary>
        /// tabName and the mood and sleep values are plain strings with no allowed set, so any text
        /// passes through to the JSON unchanged.
        /// </summary>
        [JsonProperty(PropertyName = "tabName")]
        public string TabName
        {
            get { return tabName; }
            set { tabName = value; }
        }
        [JsonProperty(PropertyName = "overAllMood")]
        public string OverAllMood
        {
            get { return overAllMood; }
            set { overAllMood = value; }
        }
        [JsonProperty(PropertyName = "sleepQuality")]
        public string SleepQuality
        {
            get { return sleepQuality; }
            set { sleepQuality = value; }
        }
        [JsonProperty(PropertyName = "activityStatus")]
        public string ActivityStatus
        {
            get { return activityStatus; }
            set { activityStatus = value; }
        }
        [JsonProperty(PropertyName = "activity")]
        public string Activity
        {
            get { return activity; }
            set { activity = value; }
        }
        [JsonProperty(PropertyName = "careClientUUID")]
        public string CareClientUUID
        {
            get { return careClientUUID; }
            set { careClientUUID = value; }
        }
        [JsonProperty(PropertyName = "caregiverUUID")]
        public string CaregiverUUID
        {
            get { return caregiverUUID; }
            set { caregiverUUID = value; }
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
        [JsonProperty(PropertyName = "id")]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

    }
}
