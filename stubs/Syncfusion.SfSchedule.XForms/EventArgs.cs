// Stands in for the event-argument types of Syncfusion.SfSchedule.XForms (lower-case member
// names as in the library).
using System;
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Syncfusion.SfSchedule.XForms
{
    public class VisibleDatesChangedEventArgs : EventArgs
    {
        public List<DateTime> visibleDates { get; set; }
    }

    /// <summary>
    /// This stub has only appointment and view, while the library's arguments also carry
    /// appointmentStyle and bounds.
    /// </summary>
    public class AppointmentLoadedEventArgs : EventArgs
    {
        public object appointment { get; set; }
        public View view { get; set; }
    }

    public class MonthInlineAppointmentLoadedEventArgs : EventArgs
    {
        public object appointment { get; set; }
        public View view { get; set; }
    }

    public class MonthInlineAppointmentTappedEventArgs : EventArgs
    {
        public object Appointment { get; set; }
        public DateTime? selectedDate { get; set; }
    }

    public class MonthInlineLoadedEventArgs : EventArgs
    {
        public MonthInlineViewStyle monthInlineViewStyle { get; set; }
        public IEnumerable appointments { get; set; }
    }

    public class CellTappedEventArgs : EventArgs
    {
        public DateTime Datetime { get; set; }
        public IEnumerable Appointments { get; set; }
    }
}
