/*
 * Unavailability reply: a code, a message and an array of entries that hold location, employee,
 * date, time, agency and name fields as strings.
 */
namespace CareWorker.Models.ResponseJSON
{
    public class JsonResponseGetUnavailable
    {
        public string ResponseCode { get; set; }

        public string ResponseMessage { get; set; }

        public UnavailabilityResponseModel[] dataList { get; set; }
    }

    public class UnavailabilityResponseModel
    {

        public string clientLocationId { get; set; }

        public string employeeIdentifier { get; set; }

        public string startTime { get; set; }

        public string endTime { get; set; }

        public string endDate { get; set; }

        public string startDate { get; set; }

        public string agencyName { get; set; }

        /// <summary>
        /// id and Id are two separate properties that differ only in case; each holds its own
        /// value, so reading one never yields the other.
        /// </summary>
        public string id { get; set; }

        public string employeeUUID { get; set; }

        public string EndAppointmentDate { get; set; }

        public string StartAppointmentDate { get; set; }

        public string CompanyName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Id { get; set; }
    }
}
