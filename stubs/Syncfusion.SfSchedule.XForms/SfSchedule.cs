// Stands in for Syncfusion.SfSchedule.XForms.SfSchedule: a plain view that holds its data and
// raises its events when a text screen calls the public "user action" methods below
// (Load, MoveToMonth, NextMonth, PreviousMonth, TapDate, LongPressDate, TapAppointment).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfSchedule.XForms
{
    public class SfSchedule : View
    {
        public static readonly BindableProperty ScheduleViewProperty =
            BindableProperty.Create(nameof(ScheduleView), typeof(ScheduleView), typeof(SfSchedule), ScheduleView.DayView);
        public static readonly BindableProperty ShowAppointmentsInlineProperty =
            BindableProperty.Create(nameof(ShowAppointmentsInline), typeof(bool), typeof(SfSchedule), false);
        public static readonly BindableProperty MonthViewSettingsProperty =
            BindableProperty.Create(nameof(MonthViewSettings), typeof(MonthViewSettings), typeof(SfSchedule), null,
                defaultValueCreator: b => new MonthViewSettings());
        public static readonly BindableProperty HeaderHeightProperty =
            BindableProperty.Create(nameof(HeaderHeight), typeof(double), typeof(SfSchedule), 50d);
        public static readonly BindableProperty DataSourceProperty =
            BindableProperty.Create(nameof(DataSource), typeof(IEnumerable), typeof(SfSchedule), null);

        public ScheduleView ScheduleView
        {
            get => (ScheduleView)GetValue(ScheduleViewProperty);
            set => SetValue(ScheduleViewProperty, value);
        }

        public bool ShowAppointmentsInline
        {
            get => (bool)GetValue(ShowAppointmentsInlineProperty);
            set => SetValue(ShowAppointmentsInlineProperty, value);
        }

        public MonthViewSettings MonthViewSettings
        {
            get => (MonthViewSettings)GetValue(MonthViewSettingsProperty);
            set => SetValue(MonthViewSettingsProperty, value);
        }

        public double HeaderHeight
        {
            get => (double)GetValue(HeaderHeightProperty);
            set => SetValue(HeaderHeightProperty, value);
        }

        public IEnumerable DataSource
        {
            get => (IEnumerable)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        public event EventHandler<VisibleDatesChangedEventArgs> VisibleDatesChangedEvent;
        public event EventHandler<MonthInlineAppointmentTappedEventArgs> MonthInlineAppointmentTapped;
        public event EventHandler<CellTappedEventArgs> CellTapped;
        // A long press and a month cell's own appointment view never happen on this screen: these two are never raised.
        public event EventHandler<CellTappedEventArgs> CellLongPressed { add { } remove { } }
        public event EventHandler<AppointmentLoadedEventArgs> OnAppointmentLoadedEvent { add { } remove { } }
        public event EventHandler<MonthInlineAppointmentLoadedEventArgs> OnMonthInlineAppointmentLoadedEvent;
        public event EventHandler<MonthInlineLoadedEventArgs> OnMonthInlineLoadedEvent;

        // ---- state a text screen can read ----

        /// <summary>First day of the month shown.</summary>
        public DateTime DisplayMonth { get; private set; } = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

        /// <summary>The 42 days (six weeks from Sunday) of the month grid; empty until Load.</summary>
        public IList<DateTime> VisibleDates { get; private set; } = new List<DateTime>();

        public bool IsLoaded { get; private set; }

        /// <summary>Day whose inline appointment list is open (after TapDate), else null.</summary>
        public DateTime? SelectedDate { get; private set; }

        /// <summary>Views the app built for the open inline list (one per appointment, null where it built none).</summary>
        public IList<View> InlineAppointmentViews { get; private set; } = new List<View>();

        public IList<ScheduleAppointment> InlineAppointments { get; private set; } = new List<ScheduleAppointment>();

        // ---- user actions ----

        /// <summary>First layout: raises VisibleDatesChangedEvent for the shown month, once.</summary>
        public void Load()
        {
            if (IsLoaded)
                return;
            IsLoaded = true;
            ShowMonth(DisplayMonth);
        }

        /// <summary>Shows the month of the given date (no event when it is already shown).</summary>
        public void MoveToMonth(DateTime month)
        {
            Load();
            if (month.Year != DisplayMonth.Year || month.Month != DisplayMonth.Month)
                ShowMonth(month);
        }

        public void NextMonth() => MoveToMonth(DisplayMonth.AddMonths(1));

        public void PreviousMonth() => MoveToMonth(DisplayMonth.AddMonths(-1));

        /// <summary>All appointments of DataSource that touch the given day.</summary>
        public IList<ScheduleAppointment> AppointmentsOn(DateTime day)
        {
            var start = day.Date;
            var end = start.AddDays(1);
            return Appointments()
                .Where(a => a.StartTime < end && (a.EndTime > start || a.StartTime.Date == start))
                .OrderBy(a => a.StartTime)
                .ToList();
        }

        /// <summary>Taps a month cell: raises CellTapped and, with inline appointments on, opens the
        /// day's inline list (OnMonthInlineLoadedEvent, then OnMonthInlineAppointmentLoadedEvent each).</summary>
        public IList<ScheduleAppointment> TapDate(DateTime day)
        {
            Load();
            var list = AppointmentsOn(day);
            CellTapped?.Invoke(this, new CellTappedEventArgs { Datetime = day.Date, Appointments = list });
            SelectedDate = day.Date;
            var views = new List<View>();
            if (ShowAppointmentsInline)
            {
                OnMonthInlineLoadedEvent?.Invoke(this, new MonthInlineLoadedEventArgs
                {
                    monthInlineViewStyle = new MonthInlineViewStyle(),
                    appointments = list
                });
                foreach (var appointment in list)
                {
                    var args = new MonthInlineAppointmentLoadedEventArgs { appointment = appointment };
                    OnMonthInlineAppointmentLoadedEvent?.Invoke(this, args);
                    views.Add(args.view);
                }
            }
            InlineAppointments = list;
            InlineAppointmentViews = views;
            return list;
        }

        /// <summary>Taps an appointment of the inline list: raises MonthInlineAppointmentTapped.</summary>
        public void TapAppointment(ScheduleAppointment appointment)
        {
            MonthInlineAppointmentTapped?.Invoke(this, new MonthInlineAppointmentTappedEventArgs
            {
                Appointment = appointment,
                selectedDate = SelectedDate ?? appointment?.StartTime.Date
            });
        }

        // The real control raises its first VisibleDatesChangedEvent when it is first laid out.
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (width > 0 && height > 0)
                Load();
        }

        IEnumerable<ScheduleAppointment> Appointments() =>
            (DataSource ?? new ScheduleAppointment[0]).OfType<ScheduleAppointment>().ToList();

        void ShowMonth(DateTime month)
        {
            DisplayMonth = new DateTime(month.Year, month.Month, 1);
            var first = DisplayMonth.AddDays(-(int)DisplayMonth.DayOfWeek);
            var dates = Enumerable.Range(0, 42).Select(i => first.AddDays(i)).ToList();
            VisibleDates = dates;
            SelectedDate = null;
            InlineAppointments = new List<ScheduleAppointment>();
            InlineAppointmentViews = new List<View>();
            VisibleDatesChangedEvent?.Invoke(this, new VisibleDatesChangedEventArgs { visibleDates = new List<DateTime>(dates) });
        }
    }
}
