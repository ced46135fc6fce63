/*
 * Returns a code, a message and one entry per day. Each day holds its name, an id and an array of
 * start and end time pairs, so a day can carry several slots.
 */
namespace CareWorker.Models.ResponseJSON
{
   public class Response_GetAvailability
    {

        public string responseCode { get; set; }
        public string responseMessage { get; set; }
        public GetAvailabilityList[] dataList { get; set; }


    }
    public class GetAvailabilityList
    {
        public string Days { get; set; }
        public string dayId { get; set; }
        public TimingList[] Timing { get; set; }
    }

    public class TimingList
    {
        public string StartTime { get; set; }
        public string EndTime { get; set; }
    }
}
