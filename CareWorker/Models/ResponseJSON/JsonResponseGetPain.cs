/*
 * One pain record for a patient: a string for each body area, with left and right sides kept as
 * separate properties, plus a creation time and a record id.
 */
namespace CareWorker.Models.ResponseJSON
{
    public class JsonResponseGetPain
    {
        public string patientId { get; set; }

        /// <summary>
        /// Each area value is a string, so any level it carries must be parsed before levels can be
        /// compared numerically.
        /// </summary>
        public string elbowL { get; set; }

        public string shoulderL { get; set; }

        public string shoulderR { get; set; }

        public string elbowR { get; set; }

        public string chest { get; set; }

        public string handL { get; set; }

        public string handR { get; set; }

        public string kneeL { get; set; }

        public string kneeR { get; set; }

        public string footL { get; set; }

        public string footR { get; set; }

        public string back { get; set; }

        public string hipL { get; set; }

        public string hipR { get; set; }

        public string createdOn { get; set; }

        public string activityPainId { get; set; }
    }
}
