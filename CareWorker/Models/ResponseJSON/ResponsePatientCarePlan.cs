/*
 * Care plan reply: JsonResponse_CarePlanModel wraps an array of Json_GetCarePlan entries and a
 * notes string. The same entry type also fills taskList in FacilityClientListModel and
 * ShiftDetailsModel, so any change to it reaches all three.
 */
namespace CareWorker.Models.ResponseJSON
{
    public class JsonResponse_CarePlanModel
    {
        public string responseCode { get; set; }

        public string responseMessage { get; set; }

        public Json_GetCarePlan[] servicesListBOList { get; set; }

        public string notes { get; set; }
    }

    public class Json_GetCarePlan
    {
        public string category { get; set; }

        public string subCategory { get; set; }

        public string queId { get; set; }

        public string answer { get; set; }

        public string createdOn { get; set; }

        public string isActive { get; set; }

        /// <summary>
        /// isActive and isActiveIn are separate string flags; nothing here derives one from the
        /// other.
        /// </summary>
        public string isActiveIn { get; set; }

        public string subCatId { get; set; }

        public string type { get; set; }

        public string questions { get; set; }

        public string notes { get; set; }

        public string PRN { get; set; }
    }
}
