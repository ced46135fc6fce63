/*
 * One appointment record as a flat set of auto-properties covering client, schedule, location,
 * caregiver, facility, employee and task fields. Apart from readyToDriveDistance and the taskList
 * array of Json_GetCarePlan, every value is a string, so callers must parse dates, times,
 * coordinates, limits and flags. ShiftDetailsModel repeats all of these properties and adds
 * clock-in fields. Neither type inherits from the other, so a field added here is not shared.
 */
namespace CareWorker.Models.ResponseJSON
{
    public class FacilityClientListModel
    {
        public string clientLocation { get; set; }

        public string clientRate { get; set; }

        public string recurrence { get; set; }

        public string status { get; set; }

        public string cancelBy { get; set; }

        public string careClientName { get; set; }

        public string appointmentId { get; set; }

        public string clientIdentifier { get; set; }

        public string imgUrl { get; set; }

        public string careClientHomePhone { get; set; }

        public string careClientMobilePhone { get; set; }

        public string notifyStatus { get; set; }

        public string isInvoiceCreate { get; set; }

        public string bookId { get; set; }

        public string fromDate { get; set; }

        public string toDate { get; set; }

        public string startTime { get; set; }

        public string endTime { get; set; }

        public string uuid { get; set; }

        public string shiftId { get; set; }

        public string address { get; set; }

        public string clientName { get; set; }

        public string agencyContactNo { get; set; }

        public string loginUUID { get; set; }

        /// <summary>
        /// latitude and longitude hold text and default to null, so each needs a null check and a
        /// numeric parse before it can be used as a number.
        /// </summary>
        public string latitude { get; set; }

        public string longitude { get; set; }

        public string caregiverUUID { get; set; }

        public string cgAckTime { get; set; }

        public string caregiverImageUrl { get; set; }

        public string caregiverName { get; set; }

        public string totalTask { get; set; }

        /// <summary>
        /// totalTask and completeTask are strings: parsing "3" and "4" gives a 3-of-4 count, while
        /// comparing the raw strings ordinally ranks "10" below "9".
        /// </summary>
        public string completeTask { get; set; }

        public string isFacility { get; set; }

        public string facilityShiftId { get; set; }

        public string facilityUUID { get; set; }

        public string patientDeviceToken { get; set; }

        public string patientDeviceType { get; set; }

        public string geoFenceRadiusForClockIn { get; set; }

        public string clockInOutMinuteLimit { get; set; }

        public string isAttend { get; set; }

        public string isAttendReason { get; set; }

        public string carePlanNotes { get; set; }

        /// <summary>
        /// There is no initializer, so taskList stays null until assigned; test it for null before
        /// iterating.
        /// </summary>
        public Json_GetCarePlan[] taskList { get; set; }

        public string isEmployee { get; set; }
        public string employeeUUID { get; set; }
        public string employeeName { get; set; }
        public string employeeImageUrl { get; set; }
        public string notes { get; set; }

        public string readyTodriveStatus { get; set; }

        public string isVitalReceive { get; set; }
        
        public double readyToDriveDistance { get; set; }
    }
}
