/*
 * Carries the token, the employee, client, appointment and location identifiers, and a list of
 * activity entries. Each entry holds its id, status and reason as strings. isPRN is also a string
 * rather than a bool, so its flag value travels as text.
 */
using System.Collections.Generic;

namespace CareWorker.Models.RequestJSON
{
   public class ReqJson_TaskYesNo
    {
        
        public string jwtToken { get; set; }
        public string employeeId { get; set; }
        public string clientId { get; set; }
        public string clientIdentifier { get; set; }
        public string appointmentId { get; set; }
        public string clientLocationId { get; set; }
        
        public List<GetActivityTaskList> activityList { get; set; }
    }

    public class GetActivityTaskList
    {
        public string isPRN { get; set; }
        public string activityId { get; set; }
        public string activityStatus { get; set; }
        public string activityReason { get; set; }
    }
}
