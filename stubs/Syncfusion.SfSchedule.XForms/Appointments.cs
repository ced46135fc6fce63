// Stands in for Syncfusion.SfSchedule.XForms' ScheduleAppointment, ScheduleAppointmentCollection,
// ScheduleView and MonthViewSettings.
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfSchedule.XForms
{
    public enum ScheduleView
    {
        DayView,
        WeekView,
        WorkWeekView,
        MonthView,
        TimelineView
    }

    /// <summary>
    /// This stub has only these five properties, while Syncfusion's ScheduleAppointment also
    /// carries others such as IsAllDay, Notes, Location and RecurrenceRule.
    /// </summary>
    public class ScheduleAppointment
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string Subject { get; set; }
        public Color Color { get; set; }
        public double MinHeight { get; set; }

        public override string ToString() => $"{StartTime:yyyy-MM-dd HH:mm} - {EndTime:yyyy-MM-dd HH:mm} {Subject}";
    }

    public class ScheduleAppointmentCollection : ObservableCollection<ScheduleAppointment>
    {
    }

    public class MonthViewSettings : BindableObject
    {
        public static readonly BindableProperty AppointmentIndicatorCountProperty =
            BindableProperty.Create(nameof(AppointmentIndicatorCount), typeof(int), typeof(MonthViewSettings), 3);

        public int AppointmentIndicatorCount
        {
            get => (int)GetValue(AppointmentIndicatorCountProperty);
            set => SetValue(AppointmentIndicatorCountProperty, value);
        }
    }

    public class MonthInlineViewStyle
    {
        public string TimeTextFormat { get; set; }
    }
}
