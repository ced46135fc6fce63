/*
 * Carries the signature data for one appointment: a client signature, a caregiver signature, a
 * caregiver id, a voice URL and a record id. Each is a string converted to and from JSON by
 * Json.NET through attributed public properties backed by private fields. The properties are typed
 * as System.String, which is the same type as string.
 */
using Newtonsoft.Json;
using System;

namespace CareWorker.LocalDB.Tables
{
    public class Signature_Table
    {
        private string clientSignature;
        private string caregiverSignature;
        private string appointmentID;
        private string id;
        private string cgID;
        private string voiceUrl;

        [JsonProperty(PropertyName = "voiceUrl")]
        public String VoiceUrl
        {
            get { return voiceUrl; }
            set { voiceUrl = value; }
        }

        /// <summary>
        /// The C# name CGUUID and the JSON key cgID differ. Code uses CGUUID while serialized data
        /// carries cgID, so a text search for one name will not find the other.
        /// </summary>
        [JsonProperty(PropertyName = "cgID")]
        public String CGUUID
        {
            get { return cgID; }
            set { cgID = value; }
        }

        [JsonProperty(PropertyName = "clientSignature")]
        public String ClientSignature
        {
            get { return clientSignature; }
            set { clientSignature = value; }
        }

        [JsonProperty(PropertyName = "caregiverSignature")]
        public String CaregiverSignature
        {
            get { return caregiverSignature; }
            set { caregiverSignature = value; }
        }

        [JsonProperty(PropertyName = "appointmentID")]
        public String AppointmentID
        {
            get { return appointmentID; }
            set { appointmentID = value; }
        }

        [JsonProperty(PropertyName = "id")]
        public String Id
        {
            get { return id; }
            set { id = value; }
        }
    }
}
