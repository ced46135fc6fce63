/*
 * Stores the answer to one daily activity for an appointment and caregiver. It carries the
 * activity id, the activity text, the answer and daily notes as strings, each under a same-named
 * camel-case JSON key.
 */
namespace CareWorker.LocalDB.Tables
{
    public class Fac_DailyActivities_Shift_Table
    {
        private string id;
        private string answer;
        /// <summary>
        /// DailyActivityId and DailyActivity are stored independently, and nothing here looks one
        /// up from the other or checks that they agree.
        /// </summary>
        private string dailyActivityId;
        private string appointmentId;
        private string caregiverUUID;
        private string dailyActivity;
        /// <summary>
        /// dailyNotes is free text kept alongside the answer, and nothing here limits or parses it.
        /// </summary>
        private string dailyNotes;

        [Newtonsoft.Json.JsonProperty(PropertyName = "dailyNotes")]
        public string DailyNotes
        {
            get { return dailyNotes; }
            set { dailyNotes = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "dailyActivity")]
        public string DailyActivity
        {
            get { return dailyActivity; }
            set { dailyActivity = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "caregiverUUID")]
        public string CaregiverUUID
        {
            get { return caregiverUUID; }
            set { caregiverUUID = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "appointmentId")]
        public string AppointmentId
        {
            get { return appointmentId; }
            set { appointmentId = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "answer")]
        public string Answer
        {
            get { return answer; }
            set { answer = value; }
        }
        
        [Newtonsoft.Json.JsonProperty(PropertyName = "dailyActivityId")]
        public string DailyActivityId
        {
            get { return dailyActivityId; }
            set { dailyActivityId = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "id")]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public Fac_DailyActivities_Shift_Table()
        { }
    }

}
