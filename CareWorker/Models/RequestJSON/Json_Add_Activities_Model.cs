/*
 * Carries the token, caregiver and appointment ids, free-text daily notes and an array of activity
 * items. Each item pairs an activity name and its ids with an answer string.
 */
namespace CareWorker.Models.RequestJSON
{
   public class Json_Add_Activities_Model
    {
        public string jwtToken { get; set; }
        public string caregiverUUID { get; set; }
        public string appointmentId { get; set; }
        public string dailyNotes { get; set; }
        public Json_Fac_ActivityList[] dailyActivitiesList { get; set; }
    }
    public class Json_Fac_ActivityList
    {
        public string DailyActivity { get; set; }
        public string Id { get; set; }
        public string answer { get; set; }
        public string dailyActivitesId { get; set; }
    }
}
