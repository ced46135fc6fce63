/*
 * Mood reply: sleep quality, overall mood and one JsonResponseMood object with a string for each
 * pastime.
 */
namespace CareWorker.Models.ResponseJSON
{
    public class JsonResponseGetMoodList
    {
        public string sleepQuality { get; set; }

        public string overAllMood { get; set; }

        /// <summary>
        /// This property holds one JsonResponseMood object rather than an array, so its values are
        /// read by property name, not by index.
        /// </summary>
        public JsonResponseMood activityList { get; set; }
    }

    public class JsonResponseMood
    {
        public string Shopping { get; set; }

        public string Music { get; set; }

        public string Gaming { get; set; }

        public string Friends { get; set; }

        public string EatOut { get; set; }

        public string Travel { get; set; }

        public string TV { get; set; }

        public string Reading { get; set; }

        public string Exercise { get; set; }
    }
}
