/*
 * Holds a day label together with one start and end time.
 */
using System;

namespace CareWorker.Models.RequestJSON
{
   public class Availability_Model
    {
        public string day { get; set; }
        public DateTime startTime { get; set; }
        public DateTime endTime { get; set; }
    }
}
