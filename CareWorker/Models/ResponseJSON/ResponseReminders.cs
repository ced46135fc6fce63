/*
 * Reminders reply: a code, a message and an array of task reminders, each holding a name, id,
 * agency, creation time and status as strings.
 */
namespace CareWorker.Models.ResponseJSON
{
    public class Json_Response_GetReminders
    {
        public string responseCode { get; set; }

        public string responseMessage { get; set; }

        public JsonTaskReminder[] dataList { get; set; }
    }

    public class JsonTaskReminder
    {
        public string taskName { get; set; }

        public string taskId { get; set; }

        public string agencyName { get; set; }

        public string createdOn { get; set; }

        public string taskStatus { get; set; }
    }
}
