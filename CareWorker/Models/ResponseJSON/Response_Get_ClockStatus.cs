/*
 * Clock status reply: check-in and check-out times, a check-in id, a caregiver sign flag and an
 * array of ClockInTaskModel tasks that carry question, category and activity status.
 */
namespace CareWorker.Models.ResponseJSON
{
    public class JsonResponseGetClockStatus
    {
        public string ResponseCode { get; set; }

        public string ResponseMessage { get; set; }

        public string checkOutTime { get; set; }

        public string checkInTime { get; set; }

        public string checkInId { get; set; }

        public string isCaregiverSign { get; set; }

        public ClockInTaskModel[] servicesListBOList { get; set; }

    }

    public class ClockInTaskModel
    {
        public string questions { get; set; }

        public string queId { get; set; }

        public string type { get; set; }

        public string createdOn { get; set; }

        public string subCatId { get; set; }

        public string subCategory { get; set; }

        public string activityName { get; set; }

        public string activityStatus { get; set; }

        /// <summary>
        /// PRN is a string, like the PRN field of Json_GetCarePlan, but the two types are unrelated
        /// and have separate property sets.
        /// </summary>
        public string PRN { get; set; }
    }
}
