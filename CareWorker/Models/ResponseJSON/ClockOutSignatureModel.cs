/*
 * Data holders for clock-out. ClockOutSignatureModel ties an appointment and a status to an array
 * of per-activity entries. FinalClockOutListData carries the reply: a signature URL, miles and
 * completion totals.
 */
namespace CareWorker.Models.ResponseJSON
{
    public class ClockOutSignatureModel
    {
        public string appointmentId { get; set; }

        public string status { get; set; }

        public ClockOutDataList[] activityList { get; set; }

    }

    public class ClockOutDataList
    {
        public string activityName { get; set; }

        public string serviceId { get; set; }

        public string activityStatus { get; set; }

        public string activityMapId { get; set; }

        /// <summary>
        /// The totals are strings, so an ordinal comparison puts "10" before "9" unless both are
        /// parsed to numbers first.
        /// </summary>
        public string totalComplete { get; set; }

        public string totalIncomplete { get; set; }

        public string activityReason { get; set; }
    }

    public class FinalClockOutListData
    {
        public string responseCode { get; set; }

        public string responseMessage { get; set; }

        public string signatureUrl { get; set; }

        public string miles { get; set; }

        public string totalIncomplete { get; set; }

        public string totalComplete { get; set; }

    }

}
