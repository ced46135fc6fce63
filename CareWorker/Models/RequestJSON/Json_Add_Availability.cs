/*
 * Sends one start and end time, as strings, for all listed weekdays. Each weekDays element wraps a
 * single days string.
 */
using System.Collections.Generic;

namespace CareWorker.Models.RequestJSON
{
   public class Json_Add_Availability
    {
        public string jwtToken { get; set; }
        public string caregiverUUID { get; set; }
        public string startTime { get; set; }
        public string endTime { get; set; }
        public List<Request_AddAvailabilityList> weekDays { get; set; }
    }

    public class Request_AddAvailabilityList
    {
        public string days { get; set; }
    }
}
