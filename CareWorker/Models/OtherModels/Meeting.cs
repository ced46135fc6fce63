using System;
using System.Drawing;

namespace CareWorker.Models.OtherModels
{
    /// <summary>
    /// Calendar event with a start, an end and an optional recurrence.
    /// </summary>
    public class Meeting
    {
        public string EventName { get; set; }
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        //Since the model class referenced from framework, We have taken the System.Drawing reference and used the same.
        public System.Drawing.Color Color { get; set; }
        /// <summary>
        /// Recurrence is kept as a rule string; a null or empty value is read as a one-off event by
        /// whoever reads it.
        /// </summary>
        public string RecurrenceRule { get; set; }
    }
}
