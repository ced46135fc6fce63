/*
 * Describes one task chosen within an appointment session: the employee, client and location it
 * belongs to, the activity and its reason, a status, notes, a prn marker and a list of
 * GetActivityTaskList entries. Every scalar is a string. The list is the only nested value, and
 * Json.NET writes it as a JSON array through its attributed public property. As in the sibling
 * classes, the private auto-properties are storage that Json.NET's default contract ignores, so
 * the public properties alone decide the keys.
 */
using CareWorker.Models.RequestJSON;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CareWorker.LocalDB.Tables
{
    public class SelectedTask
    {
        private string appointmentId { get; set; }
        private string employeeId { get; set; }
        private string id { get; set; }
        private string sessionId { get; set; }
        private string clientLocationId { get; set; }
        private string activityReason { get; set; }
        private string activity { get; set; }
        private string activityName { get; set; }
        private string status { get; set; }
        /// <summary>
        /// clientUUID and clientIdentifier are two independent strings, and nothing in this class
        /// keeps them consistent with each other.
        /// </summary>
        private string clientUUID { get; set; }
        private string clientIdentifier { get; set; }
        private string notes { get; set; }
        private string prn { get; set; }

        /// <summary>
        /// The list starts as null. Unless a caller assigns one, Json.NET's default null handling
        /// writes listTaskYesNo as null rather than as an empty array, so code reading the list has
        /// to allow for null.
        /// </summary>
        private List<GetActivityTaskList> listTaskYesNo { get; set; }

        [JsonProperty(PropertyName = "listTaskYesNo")]
        public List<GetActivityTaskList> ListTaskYesNo
        {
            get { return listTaskYesNo; }
            set { listTaskYesNo = value; }
        }

        [JsonProperty(PropertyName = "prn")]
        public string Prn
        {
            get { return prn; }
            set { prn = value; }
        }

        [JsonProperty(PropertyName = "activityName")]
        public string ActivityName
        {
            get { return activityName; }
            set { activityName = value; }
        }
        [JsonProperty(PropertyName = "appointmentId")]
        public string AppointmentId
        {
            get { return appointmentId; }
            set { appointmentId = value; }
        }
        [JsonProperty(PropertyName = "employeeId")]
        public string EmployeeId
        {
            get { return employeeId; }
            set { employeeId = value; }
        }
        [JsonProperty(PropertyName = "sessionId")]
        public string SessionId
        {
            get { return sessionId; }
            set { sessionId = value; }
        }
        [JsonProperty(PropertyName = "clientLocationId")]
        public string ClientLocationId
        {
            get { return clientLocationId; }
            set { clientLocationId = value; }
        }
        [JsonProperty(PropertyName = "activityReason")]
        public string ActivityReason
        {
            get { return activityReason; }
            set { activityReason = value; }
        }
        [JsonProperty(PropertyName = "activity")]
        public string Activity
        {
            get { return activity; }
            set { activity = value; }
        }
        [JsonProperty(PropertyName = "status")]
        public string Status
        {
            get { return status; }
            set { status = value; }
        }
        [JsonProperty(PropertyName = "clientUUID")]
        public string ClientUUID
        {
            get { return clientUUID; }
            set { clientUUID = value; }
        }
        [JsonProperty(PropertyName = "clientIdentifier")]
        public string ClientIdentifier
        {
            get { return clientIdentifier; }
            set { clientIdentifier = value; }
        }
        [JsonProperty(PropertyName = "notes")]
        public string Notes
        {
            get { return notes; }
            set { notes = value; }
        }
        [JsonProperty(PropertyName = "id")]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }
    }
}
