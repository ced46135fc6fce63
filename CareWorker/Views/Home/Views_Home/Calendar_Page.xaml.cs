/*
 * Shows a caregiver's shifts and unavailability periods one month at a time in a Syncfusion
 * schedule, and lets the user add an unavailability period through a modal built in the
 * constructor. Each time the page appears with internet access, it clears the shared appointment
 * collection, posts the month range to the shift service and then to the unavailability service,
 * and both add to that collection; without internet it builds shifts from the local database
 * instead. Moving the visible month shifts currentMonthStartDate and currentMonthEndDate by one
 * month and, when online, reloads both lists the same way. Unavailability entries carry a '*' in
 * their subject, and the month inline view and the tap handler split on it to tell them apart from
 * shifts. The loading overlay is shown by the shift loader, and firstLoadTime decides whether the
 * shift loader or the unavailability loader hides it again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using CareWorker.LocalDB;
using CareWorker.LocalDB.Tables;
using CareWorker.Models.OtherModels;
using CareWorker.Models.ResponseJSON;
using CareWorker.Resources;
using CareWorker.Utils;
using CareWorker.Views.Home.Views_Home.Views_Calendar;
using Newtonsoft.Json;
using Segment;
using Syncfusion.SfSchedule.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using static CareWorker.Data.Constants;

namespace CareWorker.Views.Home.Views_Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Calendar_Page : ContentPage
    {
        DateTime _selectedDate = DateTime.Now;
        /// <summary>
        /// Helper whose createCheckboxGroup builds the whole-day checkbox row in the constructor.
        /// </summary>
        Models.OtherModels.AddElements addElements = new Models.OtherModels.AddElements();
        /// <summary>
        /// Scratch values that every loader overwrites for each item it parses, so after a load
        /// they hold the fields of the last item handled.
        /// </summary>
        string strStartDate = "";
        string strEndDate = "";
        string strCareClientName = "";
        /// <summary>
        /// Overwritten with each shift's caregiverUUID as shifts are parsed, online or offline.
        /// After a load it holds the value of the last shift in sorted order, and as a static it is
        /// shared by every instance of the page.
        /// </summary>
        public static string strCaregiverUUID = "";
        DateTime dates;
        /// <summary>
        /// Start date of the last shift parsed by either shift loader. It is static and shared
        /// across page instances.
        /// </summary>
        public static DateTime startDate;
        public static string strDate = "";

        /// <summary>
        /// Written by the shift loaders and by the unavailability loader, so they hold the times of
        /// whichever item was parsed last.
        /// </summary>
        public static string strStartTime = "";
        public static string strEndTime = "";
        string stringDate = "";
        string calendarSelDate = "";
        /// <summary>
        /// Set by the month inline tap handler to the tapped appointment's start date in yyyy-MM-dd
        /// form, and used as both ends of the details request.
        /// </summary>
        public static string strValueOfDate = "";

        List<string> listNew = new List<string>();
        /// <summary>
        /// First and last day of the month on screen. Both loaders send them as fromDate and toDate
        /// in MM-dd-yyyy form. The start is always a 1st, and the end is start plus one month minus
        /// one day.
        /// </summary>
        DateTime currentMonthStartDate;
        DateTime currentMonthEndDate;
        /// <summary>
        /// Pickers of the add-unavailability modal. AddBtn_Clicked reads their Date and Time values
        /// when Save is pressed.
        /// </summary>
        DatePicker startDateT = new DatePicker(), endDate = new DatePicker();
        TimePicker sTime = new TimePicker(), eTime = new TimePicker();
        /// <summary>
        /// This is static, so the whole-day choice is shared by every instance of this page. Each
        /// new page resets it to match its unchecked box.
        /// </summary>
        public static bool wholeDayMarked = false;
        /// <summary>
        /// Only the general catch in CallServiceGetData reads this field, because the response
        /// parsed inside that try is out of scope there. The message and code it logs therefore
        /// come from this instance, not from the failed call.
        /// </summary>
        JsonResponseGetUnavailable res = new JsonResponseGetUnavailable();
        /// <summary>
        /// Passed to createCheckboxGroup. CheckBoxBtn_Tapped expects the sender to be a StackLayout
        /// whose first child is the checkbox Image and whose second child is a Label.
        /// </summary>
        TapGestureRecognizer checkBoxBtn = new TapGestureRecognizer();
        /// <summary>
        /// Three-column grid of the modal: a title row spanning all columns, then a "from" row and
        /// a "to" row, each holding a label, a date picker and a time picker.
        /// </summary>
        Xamarin.Forms.Grid stack = new Xamarin.Forms.Grid { HorizontalOptions = LayoutOptions.CenterAndExpand,VerticalOptions=LayoutOptions.CenterAndExpand };
        /// <summary>
        /// Container of the add-unavailability modal. It starts hidden, Image_Edit_Tapped shows it,
        /// and Cancel, Save and the loaders hide it.
        /// </summary>
        Xamarin.Forms.Frame frame = new Frame { HasShadow = false, IsVisible = false, BorderColor = Color.Black };
        /// <summary>
        /// True until the first CallServiceGetData finishes. While true, the shift loader clears
        /// the collection itself and hides the overlay when done. After that, the unavailability
        /// loader hides the overlay, so on later reloads the overlay stays up across both requests.
        /// </summary>
        private bool firstLoadTime = true;
        /// <summary>
        /// Runs every time the page comes to the front, so returning from a pushed page reloads the
        /// current month rather than the month the page opened on.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    // Both loaders only add to the shared collection, so it is emptied first;
                    // otherwise each appearance would show every appointment again.
                    appointmentCollection.Clear();
                    await CallServiceGetData(currentMonthStartDate.ToString("MM-dd-yyyy"), currentMonthEndDate.ToString("MM-dd-yyyy"));
                    CallServiceGetUnavailabel_Data(currentMonthStartDate.ToString("MM-dd-yyyy"), currentMonthEndDate.ToString("MM-dd-yyyy"));

                }

                else
                {
                    // Offline, only appointments stored locally for today's date are shown,
                    // whatever month the schedule is on.
                    CallServiceOfflineData();
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties
                {
                    { "Exception ", ex.StackTrace },
                    { "Exception Message ", ex.Message },
                    { "Exception Class ", "Calendar_Page" }
                 });
            }
        }
        /// <summary>
        /// Local database handle, taken from DBConnection.DefaultManager in the constructor and
        /// read only by the offline loader.
        /// </summary>
        DBConnection dbOffline;
        public Calendar_Page()
        {
            InitializeComponent();
            dbOffline = DBConnection.DefaultManager;
            wholeDayMarked = false;
            Analytics.Client.Screen(Settings.EmployeUUID, "Calendar Screen", new Segment.Model.Properties
            {
                { "type", "Caregiver App" }
            });

            var scheduleView = schedule;

            // Wires the schedule events this page handles. The visible-dates handler drives month
            // navigation, and the two loaded events replace the default appointment views.
            scheduleView.VisibleDatesChangedEvent += Schedule_VisibleDatesChangedEvent;
            scheduleView.MonthInlineAppointmentTapped += Schedule_MonthInlineAppointmentTapped;
            scheduleView.CellLongPressed += Schedule_CellLongPressed;
            scheduleView.OnAppointmentLoadedEvent += Schedule_OnAppointmentLoadedEvent;
            scheduleView.OnMonthInlineAppointmentLoadedEvent += Schedule_OnMonthInlineAppointmentLoadedEvent;
            checkBoxBtn.Tapped += CheckBoxBtn_Tapped;

            // The schedule's own header is hidden. The month name is shown in Month_Button
            // instead, which the visible-dates handler sets.
            schedule.HeaderHeight = 0;

            DateTime datetime = System.DateTime.Now;
            // The range is the 1st of the current month to the day before the 1st of the next
            // month. For a 30-day month that is the 1st to the 30th, and February of a leap year
            // ends on the 29th.
            DateTime firstDate = new DateTime(datetime.Year, datetime.Month, 1);
            DateTime LastDate = firstDate.AddMonths(1).AddDays(-1);

            string startDate = DateTime.Parse(firstDate.ToString()).Date.ToString("MM-dd-yyyy");
            currentMonthStartDate = firstDate;

            string endDate1 = DateTime.Parse(LastDate.ToString()).Date.ToString("MM-dd-yyyy");
            currentMonthEndDate = LastDate;

            //Modal
            var pickDateLBl = new Label { Text = AppResources.inboxdetails_from, VerticalTextAlignment = TextAlignment.Center, FontFamily = "Roboto#500", FontSize = 12 };

            var availabilityFromLabel = new Label
            {
                Text = AppResources.calendarpage_addUnavailability,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                FontSize = 18
            };
            // fromLBL is the same Label object as pickDateLBl, so this setting changes the label
            // already placed in the grid.
            var fromLBL = pickDateLBl;
            fromLBL.FontAttributes = FontAttributes.None;

            var toLBL = new Label { Text = AppResources.outboxdetails_to, VerticalTextAlignment = TextAlignment.Center, FontFamily = "Roboto#500", FontSize = 12 };
            toLBL.FontAttributes = FontAttributes.None;
            var saveBtn = new Button { Text = AppResources.btn_Save, BackgroundColor = Color.FromHex("#393f4d"), TextColor = Color.White, BorderWidth = 0, WidthRequest = 100 };
            // Save runs AddBtn_Clicked and Cancel runs CancelBtn_Clicked. Both only act on the
            // modal shown inside frame.
            saveBtn.Clicked += AddBtn_Clicked;
            var cancelBtn = new Button { Text = AppResources.btn_Cancel, BackgroundColor = Color.White, TextColor = Color.FromHex("#393f4d"), BorderWidth = 1, BorderColor = Color.FromHex("#393f4d"), WidthRequest = 100 };
            cancelBtn.Clicked += CancelBtn_Clicked;



            var vStack = new StackLayout();
            var hStack = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center };
            // The frame holds one vertical stack: the picker grid, then the whole-day checkbox
            // row, then the Cancel and Save buttons.
            frame.Content = vStack;
            // The middle column sizes to the date pickers, and the two star columns share the
            // remaining width equally.
            stack.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            stack.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            stack.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // Row 0 is the title spanning three columns. Rows 1 and 2 each take a label in column
            // 0, a date picker in column 1 and a time picker in column 2.
            stack.Children.Add(availabilityFromLabel, 0, 0);
            Xamarin.Forms.Grid.SetColumnSpan(availabilityFromLabel, 3);
            stack.Children.Add(pickDateLBl, 0, 1);

            startDateT.FontFamily = "Roboto#500";
            endDate.FontFamily = "Roboto#500";
            stack.Children.Add(startDateT, 1, 1);

            sTime.FontFamily = "Roboto#500";
            eTime.FontFamily = "Roboto#500";
            stack.Children.Add(sTime, 2, 1);
            stack.Children.Add(toLBL, 0, 2);
            endDate.FontSize = 11;
            startDateT.FontSize = 11;
            eTime.FontSize = 11;
            sTime.FontSize = 11;
            stack.Children.Add(endDate, 1, 2);
            stack.Children.Add(eTime, 2, 2);

            hStack.Children.Add(cancelBtn);
            hStack.Children.Add(saveBtn);
            vStack.Children.Add(stack);

            List<string> listNew = new List<string>();
            listNew.Add(AppResources.calendarpage_markWholeDay);
            // A single-item checkbox group. Its taps go through checkBoxBtn to CheckBoxBtn_Tapped,
            // which keeps wholeDayMarked in step with the image.
            var checkBoxstack = addElements.createCheckboxGroup(listNew, checkBoxBtn, "wholeDay"); checkBoxstack.HorizontalOptions = LayoutOptions.Fill;
            // Assumes the group's first child is a StackLayout whose second child is a Label. A
            // different shape makes the cast throw, or leaves checkBoxText null so the next line
            // throws, both inside the constructor.
            var checkBoxText = ((StackLayout)checkBoxstack.Children[0]).Children[1] as Label;
            checkBoxText.FontSize = 12;
            checkBoxText.FontFamily = "Roboto#500";
            // stackFrame is declared in the page's XAML and hosts the modal above the schedule.
            stackFrame.Children.Add(frame);
            vStack.Children.Add(checkBoxstack);
            vStack.Children.Add(hStack);
        }
   
        /// <summary>
        /// Closes the modal and the overlay without sending anything. The picker values and the
        /// whole-day choice stay as they were for the next opening.
        /// </summary>
        private void CancelBtn_Clicked(object sender, EventArgs e)
        {
            try
            {
                frame.IsVisible = false; overlay.IsVisible = false;
                indicator.IsVisible = false; loadingLabel.IsVisible = false;
            }
            catch(Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties
                {
                    { "Exception ", ex.StackTrace },
                    { "Exception Message ", ex.Message },
                    { "Exception Class ", "Calendar_Page" }
                 });
            }
        }
        /// <summary>
        /// Sends the period from the modal's pickers to the unavailability service. On response
        /// code 102 it reloads the whole month, and on 109 it reports each overlapping entry. The
        /// modal is hidden at once and the overlay shows the loading indicator until the request
        /// ends.
        /// </summary>
        public async void AddBtn_Clicked(object sender, EventArgs e)
        {
            try
            {
                frame.IsVisible = false; indicator.IsVisible = true; loadingLabel.IsVisible = true;
                var btn = (Button)sender;
                
                // Only the dates are compared. A period on one day whose end time is earlier than
                // its start time passes this check and is sent to the server.
                if (startDateT.Date > endDate.Date)
                {
                    await DisplayAlert(AppResources.alert_message, AppResources.alert_calendarpage_unavailabelValid, AppResources.alert_ok);
                    frame.IsVisible = false;
                    indicator.IsVisible = false;
                    loadingLabel.IsVisible = false;
                    overlay.IsVisible = false;
                    return;
                }
                // The button is disabled while the request runs, so repeated taps cannot send the
                // same period twice. Its text and enabled state are restored after a response is
                // parsed, or when an exception occurs.
                btn.Text = "Saving.....";
                btn.IsEnabled = false;
                // Each end is sent as MM-dd-yyyy followed by the TimeSpan text in hh:mm:ss form,
                // for example a 09:30 pick becomes the picked date plus " 09:30:00".
                var dateStart = startDateT.Date.ToString("MM-dd-yyyy");
                var time1 = sTime.Time.ToString();
                var fromDate = dateStart + " " + time1;

                var dateEnd = endDate.Date.ToString("MM-dd-yyyy");
                var time2 = eTime.Time.ToString();
                var endDateT = dateEnd + " " + time2;

                // Whole-day mode keeps the picked dates but replaces both times, so the period
                // runs from midnight of the start date to 23:59 of the end date.
                if (wholeDayMarked == true)
                {
                    fromDate = dateStart + " 00:00:00";
                    endDateT = dateEnd + " 23:59:00";
                }

                using (var client = new HttpClient())
                {
                    // Several fields, including TimeZone, AllDay and Recurrence, are always sent
                    // empty. Only the two combined start and end strings come from the modal.
                    var post = new FormUrlEncodedContent(new[]
                                    {
                                    new KeyValuePair<string, string>("emailId", CareWorker.Utils.Settings.Email),
                                    new KeyValuePair<string, string>("jwtToken", CareWorker.Utils.Settings.SessionId),
                                    new KeyValuePair<string, string>("TimeZone", ""),
                                    new KeyValuePair<string, string>("AllDay", ""),
                                    new KeyValuePair<string, string>("StartDate", fromDate),
                                    new KeyValuePair<string, string>("EndDate", endDateT),
                                    new KeyValuePair<string, string>("Recurrence", ""),
                                    new KeyValuePair<string, string>("Note", ""),
                                    new KeyValuePair<string, string>("Reson", "")
                                });
                    var result1 = await client.PostAsync(baseUrl + sendUnAvailabilityData, post);
                    // A non-success HTTP status throws here, which sends control to the catch
                    // below that hides the overlay and restores the button.
                    result1.EnsureSuccessStatusCode();
                    var jsonContent = await result1.Content.ReadAsStringAsync();
                    var res = JsonConvert.DeserializeObject<JsonResponseGetUnavailable>(jsonContent);
                    var strResCode = res.ResponseCode;


                    // Code 102 means the period was stored. The collection is cleared and both
                    // lists are fetched again for the current month, so the new grey entry appears
                    // alongside the shifts.
                    if (strResCode.Equals("102"))
                    {
                        appointmentCollection.Clear();
                        await CallServiceGetData(currentMonthStartDate.ToString("MM-dd-yyyy"), currentMonthEndDate.ToString("MM-dd-yyyy"));
                        await CallServiceGetUnavailabel_Data(currentMonthStartDate.ToString("MM-dd-yyyy"), currentMonthEndDate.ToString("MM-dd-yyyy"));
                        await DisplayAlert(AppResources.alert_message, AppResources.alert_calendarpage_unavailabelSuccess, AppResources.alert_ok);
                        Analytics.Client.Track(Settings.EmployeUUID, "Unavailability added successfully", new Segment.Model.Properties
                        {
                            { "User Email", Settings.Email },
                            { "Response Message", res.ResponseMessage },
                            { "Response Code", res.ResponseCode }

                        });
                    }
                    else if (strResCode.Equals("109"))
                    {
                        // Code 109 lists the entries that clash with the new period. One alert is
                        // awaited per entry, naming its person, so three clashes mean three alerts
                        // in turn. A null dataList makes the loop throw into the catch.
                        var ItemArray = res.dataList;

                        foreach (var item in ItemArray)
                        {
                            var names = item.FirstName + " " + item.LastName;
                            await DisplayAlert(AppResources.alert_message, AppResources.alert_calendarpage_unavailabel_1 + names + AppResources.alert_calendarpage_unavailabel_2, AppResources.alert_ok);
                            frame.IsVisible = false;
                            overlay.IsVisible = false;
                            indicator.IsVisible = false;
                            loadingLabel.IsVisible = false;
                            Analytics.Client.Track(Settings.EmployeUUID, "Already Added Unavailability for the same time.", new Segment.Model.Properties
                            {
                                { "User Email", Settings.Email },
                                { "Response Message", res.ResponseMessage },
                                { "Response Code", res.ResponseCode }

                            });
                        }
                    }
                    btn.Text = AppResources.btn_Save;
                    btn.IsEnabled = true;
                }
                // The overlay is hidden here for every response code. On success the
                // unavailability reload has usually hidden it already.
                frame.IsVisible = false;
                overlay.IsVisible = false;
                indicator.IsVisible = false;
                loadingLabel.IsVisible = false;
            }
            catch (Exception ex)
            {
                frame.IsVisible = false;
                overlay.IsVisible = false;
                indicator.IsVisible = false;
                loadingLabel.IsVisible = false;
                if (sender is Button saveButton)
                {
                    saveButton.Text = AppResources.btn_Save;
                    saveButton.IsEnabled = true;
                }
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties
                {
                    { "Exception ", ex.StackTrace },
                    { "Exception Message ", ex.Message },
                    { "Exception Class ", "Calendar_Page" }
                 });
            }
        }
        /// <summary>
        /// Loads unavailability periods between the two MM-dd-yyyy dates and adds each one to the
        /// shared collection as a grey appointment. Callers clear the collection first, and this
        /// method always runs after CallServiceGetData, so shifts and periods end up together.
        /// </summary>
        public async Task CallServiceGetUnavailabel_Data(string sDate1,string eDate1)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    var post = new FormUrlEncodedContent(new[]
                                   {
                                    new KeyValuePair<string, string>("emailId", Settings.Email),
                                    new KeyValuePair<string, string>("jwtToken", CareWorker.Utils.Settings.SessionId),
                                    new KeyValuePair<string, string>("fromDate", sDate1),
                                    new KeyValuePair<string, string>("toDate", eDate1)
                                });
                    var result1 = await client.PostAsync(baseUrl + getUnAvailabilityData, post);
                    // A non-success status throws into the catch below, which still hides the
                    // overlay once the first load is over.
                    result1.EnsureSuccessStatusCode();

                    var jsonContent = await result1.Content.ReadAsStringAsync();

                    var res = JsonConvert.DeserializeObject<JsonResponseGetUnavailable>(jsonContent);
                    var strResCode = res.ResponseCode;
                    Analytics.Client.Track(Settings.EmployeUUID, "Response of Unavailability/getUnavailabilityByApp", new Segment.Model.Properties
                    {
                        { "User Email", Settings.Email },
                        { "Response Message", res.ResponseMessage },
                        { "Response Code", res.ResponseCode }

                    });
                    // Any code other than 102 adds nothing, though the response is still tracked
                    // above.
                    if (strResCode.Equals("102"))
                    {
                        foreach (var itemY in res.dataList)
                        {

                            strStartTime = itemY.startTime;
                            strEndTime = itemY.endTime;


                            // Only the text before the first space of each date is kept, dropping
                            // any time part it carries, and the separate startTime or endTime is
                            // appended. For example, "<date> 00:00:00" with startTime "09:00" is
                            // parsed as "<date> 09:00".
                            strStartDate = itemY.startDate.Split(' ')[0];
                            strEndDate = itemY.endDate.Split(' ')[0];

                            dates = DateTime.Parse(strStartDate);
                            var day = dates.ToString("dd");

                            var scheduleAppointment = new ScheduleAppointment();

                            var StartTime = DateTime.Parse(strStartDate + " " + itemY.startTime);
                            var EndDate = DateTime.Parse(strEndDate + " " + itemY.endTime);

                            var starttime = StartTime;
                            var endtime = EndDate;

                            scheduleAppointment.StartTime = starttime;
                            scheduleAppointment.EndTime = endtime;
                            scheduleAppointment.Color = Color.Gray;

                            // The '*' after the agency name marks the entry as unavailability. The
                            // inline view and the tap handler split on it, and finding a second
                            // part is how they tell it apart from a shift, whose subject has no
                            // '*'.
                            scheduleAppointment.Subject = itemY.agencyName + "* galrevo ";
                            scheduleAppointment.MinHeight = 300;

                            appointmentCollection.Add(scheduleAppointment);

                        }
                        // Reassigns the same collection so the schedule shows the entries added
                        // above.
                        schedule.DataSource = appointmentCollection;
                    }

                }

                // On the first load the shift loader has already hidden the overlay. On later
                // loads the overlay was left up for this request, and it is hidden here.
                if (!firstLoadTime)
                {
                    frame.IsVisible = false;
                    overlay.IsVisible = false;
                    indicator.IsVisible = false;
                    loadingLabel.IsVisible = false;
                }


            }
            catch (Exception ex)
            {
                if (!firstLoadTime)
                {
                    frame.IsVisible = false;
                    overlay.IsVisible = false;
                    indicator.IsVisible = false;
                    loadingLabel.IsVisible = false;
                }
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties
                {
                    { "Exception ", ex.StackTrace },
                    { "Exception Message ", ex.Message },
                    { "Exception Class ", "Calendar_Page" }
                 });
            }
        }
        /// <summary>
        /// Toggles the whole-day checkbox by reading the image source's text, which a file source
        /// renders as "File: " followed by the file name. Any other source text leaves both the
        /// image and wholeDayMarked unchanged.
        /// </summary>
        private void CheckBoxBtn_Tapped(object sender, EventArgs e)
        {
            try
            {
                var stackLayout = (StackLayout)sender;

                var label = (Label)stackLayout.Children[1];
                var imageControl = (Image)stackLayout.Children[0];
                if (imageControl.Source.ToString().Equals("File: check_box_Unchecked.png"))
                {
                    imageControl.Source = "check_box_Checked.png";
                    wholeDayMarked = true;
                }
                else if (imageControl.Source.ToString().Equals("File: check_box_Checked.png"))
                {
                    imageControl.Source = "check_box_Unchecked.png";
                    wholeDayMarked = false;
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties
                {
                    { "Exception ", ex.StackTrace },
                    { "Exception Message ", ex.Message },
                    { "Exception Class ", "Calendar_Page" }
                 });
            }
        }
        private void Schedule_CellLongPressed(object sender, Syncfusion.SfSchedule.XForms.CellTappedEventArgs e)
        {
        }
        /// <summary>
        /// Sets the time text format of the month inline view to abbreviated month, day, then hour,
        /// minutes and AM/PM separated by colons.
        /// </summary>
        private void Schedule_OnMonthInlineLoadedEvent(object sender, Syncfusion.SfSchedule.XForms.MonthInlineLoadedEventArgs e)
        {
            try
            {
                e.monthInlineViewStyle.TimeTextFormat = "MMM d, hh:mm:a";
                var appointments = e.appointments;
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties
                {
                    { "Exception ", ex.StackTrace },
                    { "Exception Message ", ex.Message },
                    { "Exception Class ", "Calendar_Page" }
                 });
            }
        }
        /// <summary>
        /// Replaces the default row of each appointment in the month inline list with a horizontal
        /// row holding the start and end time labels, a colour bar in the appointment's colour, the
        /// subject, and a moon icon when the appointment crosses midnight. If the appointment is
        /// not a ScheduleAppointment, the casts yield null, the exception is tracked, and the
        /// default row stays.
        /// </summary>
        private void Schedule_OnMonthInlineAppointmentLoadedEvent(object sender, Syncfusion.SfSchedule.XForms.MonthInlineAppointmentLoadedEventArgs e)
        {
            try
            {
                Button btn = new Button { ImageSource = "moon_night.png", BackgroundColor = (e.appointment as ScheduleAppointment).Color, Text = (e.appointment as ScheduleAppointment).Subject };
                var appointment = e.appointment as ScheduleAppointment;

                // iOS gets fixed label sizes and smaller fonts, while other platforms get larger
                // fonts with no fixed sizes. The rest of the row is built the same way in both
                // branches.
                if (Device.RuntimePlatform.Equals("iOS"))
                {
                    var hStackr = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 5 };
                    var vStackr = new StackLayout() { HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill };
                    var stack = new StackLayout { VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.Fill };
                    var startTimeLBL = new Label { Text = appointment.StartTime.ToString("MMM dd, hh:mm tt"), WidthRequest = 150, HeightRequest = 15 };
                    startTimeLBL.FontSize = startTimeLBL.FontSize - 2;
                    var endTimeLBL = new Label { Text = appointment.EndTime.ToString("MMM dd, hh:mm tt"), Margin = new Thickness(0, 0, 0, 5), WidthRequest = 150, HeightRequest = 16 };
                    endTimeLBL.FontSize = endTimeLBL.FontSize - 2;
                    vStackr.Children.Add(startTimeLBL);
                    vStackr.Children.Add(endTimeLBL);

                    var srtLBL = new Label { Text = appointment.Subject };
                    srtLBL.TextColor = Color.Black;
                    srtLBL.WidthRequest = 200;
                    srtLBL.HeightRequest = 20;
                    srtLBL.FontSize = srtLBL.FontSize - 1;
                    stack.Children.Add(srtLBL);
                    try
                    {
                        // A subject with a '*' yields a second part, so the label becomes
                        // "Unavailable" plus the agency name and the row is tagged IsUnavailable.
                        // For a shift subject, subS[1] throws and the empty catch keeps the
                        // original subject.
                        var subS = appointment.Subject.Split('*');
                        var status = subS[1];
                        srtLBL.Text = "Unavailable" + "\n" + subS[0];
                        hStackr.ClassId = "IsUnavailable";
                    }
                    catch (Exception ex)
                    {

                    }
                    // The negative left margin pulls the colour bar 20 units back toward the time
                    // labels on iOS.
                    BoxView boxView = new BoxView { WidthRequest = 5, Margin = new Thickness(-20, 0, 0, 0), VerticalOptions = LayoutOptions.Fill, Color = appointment.Color };
                    hStackr.Children.Add(vStackr);
                    hStackr.Children.Add(boxView); hStackr.Children.Add(stack);
                    // Compares calendar dates only. A shift from 22:00 to 06:00 the next day has a
                    // later end date and gets the moon icon, but one from 08:00 to 17:00 on the
                    // same day does not.
                    if (appointment.EndTime.Date > appointment.StartTime.Date)
                    {
                        Image imgx = new Image { Source = "moon_night.png", WidthRequest = 16, HeightRequest = 16, Margin = new Thickness(-60, 0, 0, 0) };
                        hStackr.Children.Add(imgx);
                    }
                    e.view = hStackr;
                }
                else
                {
                    // Same row layout as the iOS branch, built with a larger font, without fixed
                    // sizes, and with a positive margin on the moon icon.
                    var hStackr = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 5 };
                    var vStackr = new StackLayout();
                    var stack = new StackLayout();
                    var startTimeLBL = new Label { Text = appointment.StartTime.ToString("MMM dd, hh:mm tt") };
                    startTimeLBL.FontSize = startTimeLBL.FontSize + 1;
                    var endTimeLBL = new Label { Text = appointment.EndTime.ToString("MMM dd, hh:mm tt"), Margin = new Thickness(0, 0, 0, 5) };
                    endTimeLBL.FontSize = endTimeLBL.FontSize + 1;
                    vStackr.Children.Add(startTimeLBL);
                    vStackr.Children.Add(endTimeLBL);

                    var srtLBL = new Label { Text = appointment.Subject };
                    srtLBL.TextColor = Color.Black;
                    srtLBL.FontSize = srtLBL.FontSize + 1;
                    stack.Children.Add(srtLBL);
                    try
                    {
                        var subS = appointment.Subject.Split('*');
                        var status = subS[1];
                        srtLBL.Text = "Unavailable" + "\n" + subS[0];
                        hStackr.ClassId = "IsUnavailable";
                    }
                    catch (Exception ex)
                    {

                    }
                    BoxView boxView = new BoxView { WidthRequest = 5, VerticalOptions = LayoutOptions.Fill, Color = appointment.Color };
                    hStackr.Children.Add(vStackr);
                    hStackr.Children.Add(boxView);
                    hStackr.Children.Add(stack);
                    if (appointment.EndTime.Date > appointment.StartTime.Date)
                    {
                        Image imgx = new Image { Source = "moon_night.png", Margin = new Thickness(10, 0, 0, 0) };
                        hStackr.Children.Add(imgx);
                    }

                    e.view = hStackr;
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties
                {
                    { "Exception ", ex.StackTrace },
                    { "Exception Message ", ex.Message },
                    { "Exception Class ", "Calendar_Page" }
                 });
            }
        }
        /// <summary>
        /// Acts only on Meeting appointments; anything else returns and keeps the schedule's
        /// default view. A Meeting whose To date falls after its From date is drawn as a button
        /// showing its EventName in its own colour.
        /// </summary>
        public void Schedule_OnAppointmentLoadedEvent(object sender, Syncfusion.SfSchedule.XForms.AppointmentLoadedEventArgs args)
        {
            try
            {
                if (args.appointment == null || !(args.appointment is Meeting))
                {
                    return;
                }
                if ((args.appointment as Meeting).To.Date > (args.appointment as Meeting).From.Date)
                {
                    Button btn = new Button();
                    btn.ImageSource = "Meeting.png";
                    btn.BackgroundColor = (args.appointment as Meeting).Color;
                    btn.Text = (args.appointment as Meeting).EventName;
                    args.view = btn;
                }

            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties
                {
                    { "Exception ", ex.StackTrace },
                    { "Exception Message ", ex.Message },
                    { "Exception Class ", "Calendar_Page" }
                 });
            }
        }
        /// <summary>
        /// Opens the details for a tapped inline appointment. For an unavailability entry it
        /// fetches that day's periods and pushes Unavailibility_Details. A shift subject has no
        /// second part after the '*' split, so subS[1] throws and the inner catch pushes
        /// Shift_Summaries for the appointment's day.
        /// </summary>
        public async void Schedule_MonthInlineAppointmentTapped(object sender, Syncfusion.SfSchedule.XForms.MonthInlineAppointmentTappedEventArgs e)
        {
            try
            {
                // If the tapped item is not a ScheduleAppointment, the next line throws outside
                // the inner try, so the outer catch only tracks it and nothing opens.
                var appointment = e.Appointment as ScheduleAppointment;
                strValueOfDate = appointment.StartTime.ToString("yyyy-MM-dd");


                try
                {
                    var subS = appointment.Subject.Split('*');
                    var status = subS[1];
                    // Any failure of this request, whether network, HTTP status or parsing, also
                    // lands in the inner catch, so it opens Shift_Summaries instead.
                    using (HttpClient client = new HttpClient())
                    {
                        var post = new FormUrlEncodedContent(new[]
                {
                        new KeyValuePair<string, string>("emailId", CareWorker.Utils.Settings.Email),
                        new KeyValuePair<string, string>("jwtToken", CareWorker.Utils.Settings.SessionId),
                        new KeyValuePair<string, string>("fromDate", strValueOfDate),
                        new KeyValuePair<string, string>("endDate", strValueOfDate)
                   });
                        var result1 = await client.PostAsync(baseUrl + getUnAvailabilityData, post);
                        result1.EnsureSuccessStatusCode();
                        var jsonContent = await result1.Content.ReadAsStringAsync();
                        var res = JsonConvert.DeserializeObject<JsonResponseGetUnavailable>(jsonContent);
                        // With any code other than 102, the tap does nothing further.
                        if (res.ResponseCode.Equals("102"))
                        {
                            await Navigation.PushAsync(new Unavailibility_Details(res.dataList, strValueOfDate, appointment.StartTime.DayOfWeek.ToString()));
                        }

                    }
                }
                catch (Exception ex)
                {

                    await Navigation.PushAsync(new Shift_Summaries(appointment.StartTime.ToString("yyyy-MM-dd")));
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties
                {
                    { "Exception ", ex.StackTrace },
                    { "Exception Message ", ex.Message },
                    { "Exception Class ", "Calendar_Page" }
                 });
            }
        }
        /// <summary>
        /// The schedule raises the visible-dates event when it first renders. That first event only
        /// sets the month label, so the month loaded by OnAppearing is not moved.
        /// </summary>
        bool isFirstTime = true;
        /// <summary>
        /// Moves the tracked month forward or back by one after the user swipes the schedule,
        /// updates Month_Button, and reloads both lists for the new range when online. Offline only
        /// the range and label change.
        /// </summary>
        private async void Schedule_VisibleDatesChangedEvent(object sender, VisibleDatesChangedEventArgs e)
        {
            try
            {
                if (!isFirstTime)
                {
                    var dates = e.visibleDates;

                    bool isNextMonth = false;
                    var objDate1 = currentMonthStartDate.AddMonths(1);
                    // A forward move shows a grid containing the 1st of the month after the
                    // current one, matched here on day and month; the year is not compared. Any
                    // other change of visible dates is treated as a move back by exactly one
                    // month.
                    for (int i = 0; i < dates.Count; i++)
                    {
                        if (dates[i].Day == objDate1.Day)
                        {
                            if (dates[i].Month == objDate1.Month)
                            {
                                isNextMonth = true;
                                break;
                            }
                        }
                    }

                    if (isNextMonth)
                    {
                        currentMonthStartDate = currentMonthStartDate.AddMonths(1);
                        Month_Button.Text = currentMonthStartDate.ToString("MMMM yyyy");
                        // Recomputed from the new start as one month on, minus one day, so it
                        // lands on the last day of the new month.
                        currentMonthEndDate = currentMonthStartDate.AddMonths(1).AddDays(-1);
                        if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                        {
                            appointmentCollection.Clear();
                            await CallServiceGetData(currentMonthStartDate.ToString("MM-dd-yyyy"), currentMonthEndDate.ToString("MM-dd-yyyy"));
                            await CallServiceGetUnavailabel_Data(currentMonthStartDate.ToString("MM-dd-yyyy"), currentMonthEndDate.ToString("MM-dd-yyyy"));
                        }
                    }
                    else
                    {
                        currentMonthStartDate = currentMonthStartDate.AddMonths(-1);
                        Month_Button.Text = currentMonthStartDate.ToString("MMMM yyyy");
                        currentMonthEndDate = currentMonthStartDate.AddMonths(1).AddDays(-1);
                        if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                        {
                            appointmentCollection.Clear();
                            await CallServiceGetData(currentMonthStartDate.ToString("MM-dd-yyyy"), currentMonthEndDate.ToString("MM-dd-yyyy"));
                            await CallServiceGetUnavailabel_Data(currentMonthStartDate.ToString("MM-dd-yyyy"), currentMonthEndDate.ToString("MM-dd-yyyy"));
                        }
                    }

                }
                else
                {
                    isFirstTime = false;
                    Month_Button.Text = currentMonthStartDate.ToString("MMMM yyyy");
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties
                {
                    { "Exception ", ex.StackTrace },
                    { "Exception Message ", ex.Message },
                    { "Exception Class ", "Calendar_Page" }
                 });
            }
        }
        /// <summary>
        /// The single collection bound to schedule.DataSource. Every loader adds to it, and callers
        /// clear it before a full reload so one month's shifts and unavailability share it.
        /// </summary>
        ScheduleAppointmentCollection appointmentCollection = new ScheduleAppointmentCollection();

        /// <summary>
        /// Replaces the application's main page with a new navigation stack rooted at HomePage, so
        /// this page and everything below it are dropped rather than popped.
        /// </summary>
        private void OnClick(object sender, EventArgs e)
        {
            try
            {
                App.Current.MainPage = new NavigationPage(new HomePage())
                {
                    BarBackgroundColor = Color.FromHex("#393f4d"),
                    BarTextColor = Color.White
                };
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties
                {
                    { "Exception ", ex.StackTrace },
                    { "Exception Message ", ex.Message },
                    { "Exception Class ", "Calendar_Page" }
                 });
            }
        }
        private void ClickNotifications(object sender, EventArgs e)
        {
            try
            {
                // Opens the notifications page on top of this page's navigation stack.
                Navigation.PushAsync(new Notification_Form());
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties
                {
                    { "Exception ", ex.StackTrace },
                    { "Exception Message ", ex.Message },
                    { "Exception Class ", "Calendar_Page" }
                 });
            }
        }
        // Service Call for Shift Details  
        public async Task CallServiceGetData(string sDates, string eDates)
        {
            // Loads the caregiver's shifts between the two MM-dd-yyyy dates, sorts them, and adds
            // each as a coloured appointment to the shared collection. It always shows the loading
            // overlay first; whether it hides it again depends on firstLoadTime.
            try
            {
                frame.IsVisible = false;
                overlay.IsVisible = true;
                indicator.IsVisible = true;
                loadingLabel.IsVisible = true;
                // On the very first load this method clears the collection itself. Later callers
                // clear it before calling.
                if (firstLoadTime)
                {
                    
                    appointmentCollection.Clear();
                }


                try
                {
                    using (HttpClient client = new HttpClient())
                    {
                        var post = new FormUrlEncodedContent(new[]
                                    {
                                    new KeyValuePair<string, string>("emailId", Settings.Email),
                                    new KeyValuePair<string, string>("fromDate", sDates),
                                    new KeyValuePair<string, string>("toDate", eDates),
                                    new KeyValuePair<string, string>("jwtToken", Settings.SessionId)
                                });
                        var result1 = await client.PostAsync(baseUrl + getAllAppointments, post);
                        // No status check is made here, so any response body is parsed. A body
                        // that does not deserialize ends in the general catch below.
                        var jsonContent = await result1.Content.ReadAsStringAsync();

                        var res = JsonConvert.DeserializeObject<JsonResponseGetShiftDetails>(jsonContent);
                        var strResCode = res.ResponseCode;

                        Analytics.Client.Track(Settings.EmployeUUID, "Shift/getAllCaregiverShiftForApp WS Response", new Segment.Model.Properties
                        {
                            { "User Email", Settings.Email },
                            { "Response Message", res.ResponseMessage },
                            { "Response Code", res.ResponseCode }

                        });
                        // Any code other than 102 shows a "No appointments found." alert and adds
                        // nothing.
                        if (strResCode.Equals("102"))
                        {
                            // Computes an even progress step per shift, for example 8 shifts give
                            // 100 / 8 = 12.5, formatted as "012.5" and parsed back to 12.5.
                            var len = res.list.Length;
                            var count = Double.Parse(len.ToString());
                            var progressBarCount = 100 / count;
                            var progressBarCount2 = Double.Parse(progressBarCount.ToString("000.0"));
                            // Sorted on the raw fromDate text and then on startTime text, so the
                            // order follows the characters of the strings rather than their parsed
                            // dates.
                            res.list = res.list.OrderBy(o => o.fromDate).ThenBy(o => o.startTime).ToArray();
                            double countProgressBar = 0;
                            
                            foreach (var itemI in res.list)
                            {
                                countProgressBar = countProgressBar + progressBarCount2;
                                strStartTime = itemI.startTime;
                                strEndTime = itemI.endTime;
                                strStartDate = itemI.fromDate;
                                strEndDate = itemI.toDate;
                                strCareClientName = itemI.careClientName;
                                // Date and time text are joined and parsed together. Text that
                                // DateTime or TimeSpan cannot parse throws, the general catch logs
                                // it, and the shifts after that one are skipped.
                                var StartTime = DateTime.Parse(itemI.fromDate + " " + itemI.startTime);
                                var EndDate = DateTime.Parse(itemI.toDate + " " + itemI.endTime);

                                var startTimee = TimeSpan.Parse(strStartTime);
                                var startEndd = TimeSpan.Parse(strEndTime);

                                dates = DateTime.Parse(strStartDate);
                                var day = dates.ToString("dd");

                                startDate = DateTime.Parse(strStartDate);

                                stringDate = dates.ToString("yyyy-MM-dd");

                                var strEndDates = DateTime.Parse(strEndDate);
                                var dateAndTime = DateTime.Now;
                                var strSysCurrentDate = DateTime.Parse(dateAndTime.ToString("yyyy-MM-dd"));
                                strCaregiverUUID = itemI.caregiverUUID;

                                var scheduleAppointment = new ScheduleAppointment();

                                var starttime = StartTime;
                                var endtime = EndDate;

                                scheduleAppointment.StartTime = starttime;
                                scheduleAppointment.EndTime = endtime;
                                scheduleAppointment.Color = Color.Blue;

                                // Colour rules: "Complete" is green and "Cancel" is red. Any other
                                // non-blank status is blue while toDate is today or later, and red
                                // once toDate has passed. A blank or null status stays blue.
                                if (itemI.status == "Complete")
                                {
                                    scheduleAppointment.Color = Color.Green;
                                }

                                if (!string.IsNullOrWhiteSpace(itemI.status))
                                {
                                    if (itemI.status.Equals("Complete"))
                                    {
                                        scheduleAppointment.Color = Color.Green;
                                    }
                                    else if (itemI.status.Equals("Cancel"))
                                    {
                                        scheduleAppointment.Color = Color.Red;
                                    }
                                    else
                                    {
                                        // toDate is compared with today's date at midnight, built
                                        // by round-tripping through "yyyy/MM/dd". A shift ending
                                        // today compares equal and stays blue; one that ended
                                        // yesterday turns red.
                                        var endDate3 = DateTime.Parse(itemI.toDate);
                                        var cuurentDate = DateTime.Now;
                                        var currentDate1 = DateTime.Parse(cuurentDate.ToString("yyyy/MM/dd"));
                                        var iDate = DateTime.Now;
                                        var strDate = iDate.ToString("yyyy/MM/dd");
                                        if (endDate3 >= DateTime.Parse(strDate))
                                        {
                                            scheduleAppointment.Color = Color.Blue;
                                        }
                                        else
                                        {
                                            scheduleAppointment.Color = Color.Red;
                                        }
                                    }
                                }
                                // The subject is the care client name and the agency on two lines,
                                // with no '*', so the inline view and tap handler treat it as a
                                // shift.
                                scheduleAppointment.Subject = itemI.careClientName + "\n" + "Agency: " +itemI.clientName;


                                appointmentCollection.Add(scheduleAppointment);

                            }
                            // Rebinds the collection so the schedule shows the shifts just added.
                            schedule.DataSource = appointmentCollection;
                        }
                        else
                        {
                            await DisplayAlert(AppResources.alert_message, "No appointments found.", AppResources.alert_ok);
                            Analytics.Client.Track(Settings.EmployeUUID, AppResources.alert_calendarpage_noShifts, new Segment.Model.Properties
                            {
                                { "User Email", Settings.Email },
                                { "Response Message", res.ResponseMessage },
                                { "Response Code", res.ResponseCode }

                            });
                        }
                    }

                }

                catch (HttpRequestException httpex)
                {
                    // Only an inner exception reporting an unreachable network shows the
                    // connection alert; other request failures are passed over here. A null
                    // InnerException makes this line throw, and the outer catch records it.
                    if (httpex.InnerException.Message.Contains("Error: ConnectFailure (Network is unreachable)"))
                    {
                        await DisplayAlert(AppResources.alert_message, AppResources.alert_calendarpage_connectionError, AppResources.alert_ok);
                        Analytics.Client.Track(Settings.EmployeUUID, "Request Exception", new Segment.Model.Properties
                        {
                            { "Exception ", httpex.StackTrace },
                            { "Exception Message ", httpex.Message },
                            { "Exception Class ", "Calendar Page" }
                         });

                    }
                }

                catch (Exception ex)
                {
                    // The res read here is the page field, not the response parsed in the try, so
                    // the message and code logged are not from this call.
                    Analytics.Client.Track(Settings.EmployeUUID, "Exception in WS /Shift/getAllCaregiverShiftForApp on calendar page", new Segment.Model.Properties
                    {
                        { "User Email", Settings.Email },
                        { "Response Message", res.ResponseMessage },
                        { "Response Code", res.ResponseCode },
                        { "Exception", ex.StackTrace },
                        { "Exception Message", ex.Message }

                    });
                }

                // Only the first load hides the overlay here and clears the flag. Later loads
                // leave it showing, and the unavailability request that follows hides it.
                if (firstLoadTime)
                {
                    firstLoadTime = false;
                    frame.IsVisible = false;
                    overlay.IsVisible = false;
                    indicator.IsVisible = false;
                    loadingLabel.IsVisible = false;
                }


            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties
                {
                    { "Exception ", ex.StackTrace },
                    { "Exception Message ", ex.Message },
                    { "Exception Class ", "Calendar_Page" }
                 });
            }
            // Runs after both the success and failure paths, putting overlay_Content back as the
            // overlay's content each time.
            overlay.Content = overlay_Content;
        }

        /// <summary>
        /// Builds the schedule from appointments stored locally for today's date, using the same
        /// sort and colours as the online loader. The one difference is that a cancelled shift is
        /// red only when CancelBy is "Caregiver" and medium purple otherwise, including when
        /// CancelBy is blank.
        /// </summary>
        public async Task CallServiceOfflineData()
        {
            try
            {
                appointmentCollection.Clear();
                using (HttpClient client = new HttpClient())
                {
                    // The lookup key is today's date in MM-dd-yyyy form, so the result does not
                    // follow the month shown on the schedule.
                    List<AppointmentInfo> objAppointmentRes = (await dbOffline.GetOfflineAppointment(DateTime.Now.ToString("MM-dd-yyyy"))).ToList();
                    var len = objAppointmentRes.Count;

                    var responseCode = "102";
                    try
                    {
                        if (responseCode.Equals("102"))
                        {
                            var ItemArray = objAppointmentRes.OrderBy(o => o.FromDate).ThenBy(o => o.StartTime).ToList();

                            foreach (var itemI in ItemArray)
                            {
                                strStartTime = itemI.StartTime;
                                strEndTime = itemI.EndTime;

                                strStartDate = itemI.FromDate;
                                strEndDate = itemI.ToDate;
                                strCareClientName = itemI.CareClientName;

                                var StartTime = DateTime.Parse(itemI.FromDate + " " + itemI.StartTime);
                                var EndDate = DateTime.Parse(itemI.ToDate + " " + itemI.EndTime);

                                var startTimee = TimeSpan.Parse(strStartTime);
                                var startEndd = TimeSpan.Parse(strEndTime);

                                dates = DateTime.Parse(strStartDate);
                                var day = dates.ToString("dd");

                                startDate = DateTime.Parse(strStartDate);

                                stringDate = dates.ToString("yyyy-MM-dd");

                                var strEndDates = DateTime.Parse(strEndDate);
                                var dateAndTime = DateTime.Now;
                                var strSysCurrentDate = DateTime.Parse(dateAndTime.ToString("yyyy-MM-dd"));
                                strCaregiverUUID = itemI.CaregiverUUID;

                                var scheduleAppointment = new ScheduleAppointment();

                                var starttime = StartTime;
                                var endtime = EndDate;

                                scheduleAppointment.StartTime = starttime;
                                scheduleAppointment.EndTime = endtime;
                                scheduleAppointment.Color = Color.Blue;

                                // Status is read before the blank check below, so a null Status
                                // throws here. The empty catch then ends the loop, and earlier
                                // items stay in the collection without the rebind.
                                if (itemI.Status.Equals("Complete"))
                                {
                                    scheduleAppointment.Color = Color.Green;
                                }

                                if (!string.IsNullOrWhiteSpace(itemI.Status))
                                {
                                    if (itemI.Status.Equals("Complete"))
                                    {
                                        scheduleAppointment.Color = Color.Green;
                                    }
                                    else if (itemI.Status.Equals("Cancel"))
                                    {
                                        // A cancellation with no CancelBy, or with any value other
                                        // than "Caregiver", takes the purple branch.
                                        if (!string.IsNullOrWhiteSpace(itemI.CancelBy))
                                        {
                                            if (itemI.CancelBy.Equals("Caregiver"))
                                            {
                                                scheduleAppointment.Color = Color.Red;
                                            }
                                            else
                                            {
                                                scheduleAppointment.Color = Color.MediumPurple;
                                            }

                                        }
                                        else
                                        {
                                            scheduleAppointment.Color = Color.MediumPurple;
                                        }

                                    }
                                    else
                                    {
                                        var endDate3 = DateTime.Parse(itemI.ToDate);
                                        var cuurentDate = DateTime.Now;
                                        var currentDate1 = DateTime.Parse(cuurentDate.ToString("yyyy/MM/dd"));
                                        var iDate = DateTime.Now;
                                        var strDate = iDate.ToString("yyyy/MM/dd");
                                        if (endDate3 >= DateTime.Parse(strDate))
                                        {
                                            scheduleAppointment.Color = Color.Blue;
                                        }
                                        else
                                        {
                                            scheduleAppointment.Color = Color.Red;
                                        }
                                    }
                                }

                                scheduleAppointment.Subject = itemI.CareClientName + "\n" + "Agency: " + itemI.ClientName;

                                appointmentCollection.Add(scheduleAppointment);

                            }
                            schedule.DataSource = appointmentCollection;
                        }
                        else
                        {
                            await DisplayAlert(AppResources.alert_message, AppResources.alert_calendarpage_noShifts, AppResources.alert_ok);
                            await Navigation.PopAsync();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties
                {
                    { "Exception ", ex.StackTrace },
                    { "Exception Message ", ex.Message },
                    { "Exception Class ", "Calendar_Page" }
                 });
            }
        }



        /// <summary>
        /// Offers two choices from the edit image: Availability pushes Availability_List, and add
        /// unavailability opens the modal over the overlay. Choosing Cancel matches neither, so
        /// nothing happens.
        /// </summary>
        private async void Image_Edit_Tapped(object sender, EventArgs e)
        {
            try
            {
                string action = await DisplayActionSheet("", AppResources.btn_Cancel, null, AppResources.title_Availability,AppResources.calendarpage_addUnavailability);
                if (action.Equals(AppResources.title_Availability))
                {
                    try
                    {

                        Analytics.Client.Track(Settings.EmployeUUID, "Add availability button clicked on calendar overlay", new Segment.Model.Properties
                        {
                            { "User Email ", Settings.Email },
                            { "Mobile No ", Settings.MobilePhone },
                        });
                        await Navigation.PushAsync(new Availability_List());
                    }
                    catch(Exception ex)
                    {
                        Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties
                        {
                            { "Exception ", ex.StackTrace },
                            { "Exception Message ", ex.Message },
                            { "Exception Class ", "Calendar_Page" }
                         });
                    }
                }
                if (action.Equals(AppResources.calendarpage_addUnavailability))
                {
                    try
                    {
                        Analytics.Client.Track(Settings.EmployeUUID, "Add Un-availability button clicked on calendar overlay", new Segment.Model.Properties
                        {
                            { "User Email ", Settings.Email },
                            { "Mobile No ", Settings.MobilePhone },
                        });
                        // Shows the modal on the overlay with the loading indicator hidden.
                        // AddBtn_Clicked hides the modal and shows the indicator once Save is
                        // pressed.
                        frame.IsVisible = true;
                        overlay.IsVisible = true;
                        indicator.IsVisible = false;
                        loadingLabel.IsVisible = false;
                    }
                    catch (Exception ex)
                    {
                        Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties
                        {
                            { "Exception ", ex.StackTrace },
                            { "Exception Message ", ex.Message },
                            { "Exception Class ", "Calendar_Page" }
                         });
                    }
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties
                {
                    { "Exception ", ex.StackTrace },
                    { "Exception Message ", ex.Message },
                    { "Exception Class ", "Calendar_Page" }
                 });
            }


        }


    }
}
