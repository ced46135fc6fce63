/*
 * Drives the clock-in page for one shift, chosen by its position in
 * Shift_Summaries.shiftDetails_List. For a regular shift it loads the care plan from the server,
 * or from stored care-task rows when offline, and groups the items into framed sections. It then
 * asks the server or the local store whether the shift is already clocked in, and styles the
 * checkbox and button to match. A facility shift gets only the confirmation row, the button and
 * that check. ClockIn_Clicked gates on location access, start time and geofence distance;
 * CallServiceClockInDone posts the clock-in or queues it offline, then opens the next page.
 */
using CareWorker.Interfaces;
using CareWorker.LocalDB;
using CareWorker.LocalDB.Tables;
using CareWorker.Models.ResponseJSON;
using CareWorker.Utils;
using CareWorker.Views.Home.Views_Home;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Segment;
using Segment.Model;
using CareWorker.Resources;

namespace CareWorker.Views.Home.Views_Shifts.ShiftOptions
{
    public partial class ClockIn : ContentPage
    {
        /// <summary>
        /// Position of this page's shift in Shift_Summaries.shiftDetails_List; every request, log
        /// entry and stored row reads its shift data through it. Inside the care-plan loops a local
        /// of the same name shadows it and holds a subcategory position instead.
        /// </summary>
        int indexValue;
        /// <summary>
        /// Facility shift id passed in by the facility constructor; it stays empty for regular
        /// shifts. It is sent as facilityId, stored in the offline ClockInTable row and handed to
        /// Facility_Clients.
        /// </summary>
        string fac_ShiftId = "";

        /// <summary>
        /// Confirmation checkbox. The clock-in button is enabled only while it is ticked, and its
        /// state is sent as checkedBy with the clock-in. The same instance is placed into each
        /// newly built confirmation row md2.
        /// </summary>
        CheckBox clockIn_Check = new CheckBox { VerticalOptions = LayoutOptions.Center, Visual = VisualMarker.Material, Color = Color.FromHex("#393f4d") };
        /// <summary>
        /// Shared tap recognizer for the confirmation row, so a tap anywhere on the row, label
        /// included, toggles the box. It is removed from the row once the shift is found already
        /// clocked in or complete.
        /// </summary>
        TapGestureRecognizer checkBoxStack_Tap = new TapGestureRecognizer();

        /// <summary>
        /// Set to false by the regular constructor and to true by the facility one. The clock-in
        /// request chooses its payload and endpoint from Options_Screen.isFacilityShift, not from
        /// this field.
        /// </summary>
        public static bool isFacilityShift = false;

        List<string> listType = new List<string>(), listInst = new List<string>();
        /// <summary>
        /// Confirmation row holding clockIn_Check and its sentence. Each builder replaces it with a
        /// new layout, so settings made on an earlier instance do not reach the row on screen;
        /// clockedInAgree carries the locked state across.
        /// </summary>
        StackLayout md2 = new StackLayout { Orientation = StackOrientation.Horizontal };
        /// <summary>
        /// Local database for offline care tasks, check-in records and queued clock-ins; both shift
        /// constructors set it to DBConnection.DefaultManager.
        /// </summary>
        DBConnection dbOffline = null;

        /// <summary>
        /// Set to true when a check finds the shift already clocked in or completed. GetCarePlan
        /// reads it after rebuilding md2, so the new row is locked too.
        /// </summary>
        bool clockedInAgree = false;

        /// <summary>
        /// Care task section, holding type T items and the PRN frame. Child 0 is the heading, so
        /// subcategory n in the grouping list sits at Children[n + 1]. It stays hidden until an
        /// item is added, so an empty plan shows no heading.
        /// </summary>
        StackLayout root_Task = new StackLayout { IsVisible = false, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
        /// <summary>
        /// Section for all non-T items, laid out like root_Task: heading at child 0, then one frame
        /// per subcategory. It stays hidden until an item arrives.
        /// </summary>
        StackLayout root_Instruct = new StackLayout { IsVisible = false, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
        /// <summary>
        /// Scrollable body. For a regular shift it holds the task section, the instruction section,
        /// the plan-wide notes frame and the confirmation row, in that order.
        /// </summary>
        StackLayout root = new StackLayout { Margin = new Thickness(20, 20, 20, 0), VerticalOptions = LayoutOptions.FillAndExpand };
        /// <summary>
        /// Holds the clock-in button. It is added to parent after the scroll view, once the care
        /// plan or the clocked-in check has run.
        /// </summary>
        StackLayout childStack = new StackLayout();
        /// <summary>
        /// Spinner shown as the whole page Content while requests run; the methods set Content back
        /// to parent when they finish.
        /// </summary>
        ActivityIndicator actIndicator2 = new ActivityIndicator { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };

        /// <summary>
        /// Loads the XAML layout only; indexValue stays 0 and no content or handlers are set up.
        /// </summary>
        public ClockIn()
        {
            InitializeComponent();
        }

        public static string[] existingId;
        /// <summary>
        /// Regular-shift constructor. The care plan load is started without being awaited, so the
        /// constructor returns while the request is in flight; GetCarePlan catches its own
        /// failures.
        /// </summary>
        public ClockIn(int indexValue)
        {
            InitializeComponent();
            this.indexValue = indexValue;

            try
            {
                // Reset here because the field is static, and a facility page opened earlier
                // leaves it true.
                isFacilityShift = false;
                dbOffline = DBConnection.DefaultManager;

                Analytics.Client.Screen(CareWorker.Utils.Settings.EmployeUUID, "ClockIn Screen Called", new Properties()
                {
                    { "type","Caregiver App"},
                    { "ShiftType","Regular" }
                });

                // The two sections are added first, so the notes frame and confirmation row added
                // later sit below them.
                root.Children.Add(root_Task);
                root.Children.Add(root_Instruct);
                parent.Children.Add(new ScrollView { Content = root });
                Content = parent;

                // Both handlers are attached before any row is built: the recognizer is placed on
                // md2, and the checkbox handler is what enables the button.
                checkBoxStack_Tap.Tapped += new EventHandler(CheckBoxBtn_Tapped2);
                clockIn_Check.CheckedChanged += ClockIn_Check_CheckedChanged;

                // Online loads the plan from the server; offline rebuilds it from stored care
                // tasks. Both paths then run the clocked-in check themselves.
                if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                {
                    GetCarePlan();
                }
                else
                {
                    CallTaskOffline();
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Properties()
                {
                    { "Exception ",ex.StackTrace},
                    { "Exception Message ",ex.Message},
                    { "Exception Class ","ClockInTask_Form"}
                });
            }
        }

        /// <summary>
        /// Facility-shift constructor. No care plan is shown: it builds only the confirmation row
        /// and the button, then runs the facility clocked-in check.
        /// </summary>
        public ClockIn(string fac_ShiftId, int indexValue)
        {
            try
            {
                InitializeComponent();
                NavigationPage.SetBackButtonTitle(this, "Back");
                this.fac_ShiftId = fac_ShiftId;
                this.indexValue = indexValue;
                dbOffline = DBConnection.DefaultManager;
                // Marks this page as a facility shift; the regular constructor clears it again
                // because the field is static.
                isFacilityShift = true;

                Analytics.Client.Screen(CareWorker.Utils.Settings.EmployeUUID, "ClockIn Screen Called", new Properties()
                {
                    { "type","Caregiver App"},
                    { "ShiftType","Facility"}
                });

                parent.Children.Add(new ScrollView { Content = root });
                Content = parent;

                checkBoxStack_Tap.Tapped += new EventHandler(CheckBoxBtn_Tapped2);
                clockIn_Check.CheckedChanged += ClockIn_Check_CheckedChanged;

                // The client name is placed between the two resource strings to form the
                // confirmation sentence.
                string clientName = Shift_Summaries.shiftDetails_List[indexValue].careClientName;

                string clockInAgree = AppResources.clockin_confirm_1 + " " + clientName + AppResources.clockin_confirm_2;

                // The row is built before the check so that CallServiceCheckedIn(string), which
                // tests md2.Children.Count, can tick the box when the shift is already clocked in.
                md2 = new StackLayout { Orientation = StackOrientation.Horizontal };
                md2.Children.Add(clockIn_Check);
                md2.Children.Add(new Label { Text = clockInAgree, TextColor = Color.Black, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), VerticalOptions = LayoutOptions.Center });
                md2.Margin = new Thickness(5, 0, 5, 0);
                md2.GestureRecognizers.Add(checkBoxStack_Tap);
                root.Children.Add(md2);

                // The button is added here; the facility check adds it only when it is missing, so
                // it is not added twice.
                childStack.Children.Add(btnClockIn);
                parent.Children.Add(childStack);
                Content = parent;

                // Online asks the server by facility id; offline reads the local facility check-in
                // rows saved by an earlier offline clock-in.
                if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                {
                    CallServiceCheckedIn(fac_ShiftId);
                }
                else
                {
                    CallCheckedInOffline(fac_ShiftId);
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Properties()
                {
                    { "Exception ",ex.StackTrace},
                    { "Exception Message ",ex.Message},
                    { "Exception Class ","ClockInTask_Form"}
                });
            }
        }

        /// <summary>
        /// Keeps the button in step with the checkbox, whether the box is changed by a direct tap,
        /// by the row tap handler or by code setting IsChecked.
        /// </summary>
        private void ClockIn_Check_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (clockIn_Check.IsChecked == true)
            {
                btnClockIn.IsEnabled = true;
            }
            else
            {
                btnClockIn.IsEnabled = false;
            }
        }

        /// <summary>
        /// Loads the plan of care for the shift and builds the task and instruction sections from
        /// it. A request failure or non-success HTTP code ends in the catch, which restores the
        /// page and shows the care plan error. A reply whose code is not 102 shows the same error
        /// and closes the page.
        /// </summary>
        public async Task GetCarePlan()
        {
            try
            {
                // The spinner replaces the whole page until the plan and the clocked-in check are
                // done.
                Content = actIndicator2;
                actIndicator2.IsRunning = true;
                actIndicator2.IsVisible = true;

                using (var client = new HttpClient())
                {

                    // patientId here carries the client uuid, while the clock-in request sends the
                    // caregiver UUID under that same name.
                    var content2 = new FormUrlEncodedContent(new[]{
                  new KeyValuePair<string, string>("caregiverUUID", Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID),
                  new KeyValuePair<string, string>("sessionId", Utils.Settings.SessionId),
                  new KeyValuePair<string, string>("patientId", Shift_Summaries.shiftDetails_List[indexValue].uuid),
                  new KeyValuePair<string, string>("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId),
              });
                    var result = await client.PostAsync(Data.Constants.baseUrl + Data.Constants.getPlanofCareApt, content2);
                    // A non-success status throws into the outer catch. In that case the page
                    // content is restored and an error is shown.
                    result.EnsureSuccessStatusCode();
                    string response = await result.Content.ReadAsStringAsync();

                    string carePlanResponse = response;

                    // Only responseCode, servicesListBOList and notes are read from the reply.
                    var list = JsonConvert.DeserializeObject<JsonResponse_CarePlanModel>(carePlanResponse);

                    string status = list.responseCode;

                    // The clocked-in check runs before the confirmation row is built, so that
                    // clockedInAgree is known when the row is created. That check also adds the
                    // button, so it is only added below when it is missing.
                    if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                    {
                        await CallServiceCheckedIn();
                    }
                    else
                    {
                        await CallCheckedInOffline();
                    }

                    // By this point the check may already have pushed the next page; the plan is
                    // still built here, on this page beneath it.
                    List<String> CareSubCatList = new List<String>();
                    List<String> RTDSubCatList = new List<String>();
                    List<String> prnList = new List<String>();

                    // 102 means the plan was found; every other code is handled as no care plan.
                    if (status == "102")
                    {
                        // The heading is Medium plus 2 and then one more. Example: with Medium at
                        // 16 the heading is 19, while subcategory titles are 18.
                        Label CareTaskHeader = new Label { Text = AppResources.lbl_CareTask, FontAttributes = FontAttributes.Bold, TextColor = Color.FromHex("#393f4d"), FontSize = (Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2) };
                        CareTaskHeader.FontSize = CareTaskHeader.FontSize + 1;
                        root_Task.Children.Add(CareTaskHeader);

                        Label InstructionsHeader = new Label { Text = AppResources.lbl_CareDetails, FontAttributes = FontAttributes.Bold, TextColor = Color.FromHex("#393f4d"), FontSize = (Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2) };
                        InstructionsHeader.FontSize = InstructionsHeader.FontSize + 1;
                        root_Instruct.Children.Add(InstructionsHeader);

                        // Items are grouped by subCatId in the order each subcategory first
                        // appears. Example: T items with subCatIds A, B, A give CareSubCatList [A,
                        // B]; the third finds index 0 and is appended to the frame at
                        // root_Task.Children[1].
                        foreach (Json_GetCarePlan plan in list.servicesListBOList)
                        {
                            // Any type other than T goes to the instruction section. A null type
                            // makes Equals throw, which ends the build in the catch below.
                            if (plan.type.Equals("T"))
                            {
                                // A type T item with a non-blank PRN goes to the single PRN frame
                                // built after the loop, whatever its subcategory, and skips
                                // grouping.
                                if (!String.IsNullOrWhiteSpace(plan.PRN))
                                {
                                    prnList.Add(plan.questions);
                                    continue;
                                }
                                root_Task.IsVisible = true;
                                // This local shadows the field indexValue until the loop ends. It
                                // is the subcategory's position, or -1 when the subcategory is
                                // new.
                                int indexValue = CareSubCatList.IndexOf(plan.subCatId);
                                if (indexValue < 0)
                                {
                                    CareSubCatList.Add(plan.subCatId);
                                    // First item of a subcategory: a new frame holding the
                                    // subcategory title, the question and, when present, a notes
                                    // label.
                                    Frame f1 = new Frame() { HasShadow = false };
                                    f1.BorderColor = Color.FromHex("#218fcc");
                                    f1.Margin = new Thickness(0, 0, 0, 10);
                                    StackLayout sl1 = new StackLayout();
                                    Label label1 = new Label { Text = plan.subCategory, FontAttributes = FontAttributes.Bold, FontSize = (Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2) };
                                    Label clt_taskName = new Label { Text = plan.questions, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                                    clt_taskName.Margin = new Thickness(10, 0, 10, 0);
                                    sl1.Children.Add(label1);
                                    sl1.Children.Add(clt_taskName);

                                    if (!String.IsNullOrWhiteSpace(plan.notes))
                                    {
                                        Label lblNotesHeader = new Label { Text = AppResources.lbl_Notes + plan.notes, TextColor = Color.Black, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                                        lblNotesHeader.Margin = new Thickness(10, 0, 10, 0);
                                        sl1.Children.Add(lblNotesHeader);
                                    }

                                    f1.Content = sl1;
                                    root_Task.Children.Add(f1);
                                }
                                else
                                {
                                    // The +1 skips the heading at child 0. The casts need every
                                    // later child to be a Frame whose Content is a StackLayout;
                                    // this holds because the PRN frame is appended only after the
                                    // loop.
                                    StackLayout slIndex = (StackLayout)((ContentView)(Frame)(root_Task).Children[indexValue + 1]).Content;
                                    Label clt_taskName = new Label { Text = plan.questions, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                                    clt_taskName.Margin = new Thickness(10, 0, 10, 0);
                                    // When this item has notes, the group's current last label is
                                    // lifted out and put back after the new question so it stays
                                    // at the bottom. The text of this item's own notes is not
                                    // added.
                                    if (!String.IsNullOrWhiteSpace(plan.notes))
                                    {
                                        Label toBeMovedLabel = (Label)slIndex.Children[slIndex.Children.Count - 1];
                                        slIndex.Children.Remove(toBeMovedLabel);
                                        slIndex.Children.Add(clt_taskName);
                                        slIndex.Children.Add(toBeMovedLabel);
                                    }
                                    else
                                    {
                                        slIndex.Children.Add(clt_taskName);
                                    }
                                }
                            }
                            else
                            {
                                // Same grouping as the task branch, kept in RTDSubCatList and
                                // root_Instruct. Type T and other items count separately, so the
                                // same subCatId can have a frame in each section.
                                root_Instruct.IsVisible = true;
                                int indexValue = RTDSubCatList.IndexOf(plan.subCatId);
                                if (indexValue < 0)
                                {
                                    RTDSubCatList.Add(plan.subCatId);
                                    Frame f1 = new Frame() { HasShadow = false };
                                    f1.BorderColor = Color.FromHex("#218fcc");
                                    f1.Margin = new Thickness(0, 0, 0, 10);
                                    StackLayout sl1 = new StackLayout();
                                    Label label1 = new Label { Text = plan.subCategory, FontAttributes = FontAttributes.Bold, FontSize = (Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2) };
                                    Label instruct_name = new Label { Text = plan.questions, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                                    instruct_name.Margin = new Thickness(10, 0, 10, 0);
                                    sl1.Children.Add(label1);
                                    sl1.Children.Add(instruct_name);

                                    if (!String.IsNullOrWhiteSpace(plan.notes))
                                    {
                                        Label lblNotesHeader = new Label { Text = AppResources.lbl_Notes + plan.notes, TextColor = Color.Black, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                                        lblNotesHeader.Margin = new Thickness(10, 0, 10, 0);
                                        sl1.Children.Add(lblNotesHeader);
                                    }

                                    f1.Content = sl1;
                                    root_Instruct.Children.Add(f1);
                                }
                                else
                                {
                                    // Same positional lookup as the task branch: subcategory n in
                                    // RTDSubCatList is root_Instruct.Children[n + 1].
                                    StackLayout slIndex = (StackLayout)((ContentView)(Frame)(root_Instruct).Children[indexValue + 1]).Content;
                                    Label instruct_name = new Label { Text = plan.questions, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                                    instruct_name.Margin = new Thickness(10, 0, 10, 0);
                                    // Same reordering as the task branch: the last label moves
                                    // below the new instruction, and this item's notes text is not
                                    // added.
                                    if (!String.IsNullOrWhiteSpace(plan.notes))
                                    {
                                        Label toBeMovedLabel = (Label)slIndex.Children[slIndex.Children.Count - 1];
                                        slIndex.Children.Remove(toBeMovedLabel);
                                        slIndex.Children.Add(instruct_name);
                                        slIndex.Children.Add(toBeMovedLabel);
                                    }
                                    else
                                    {
                                        slIndex.Children.Add(instruct_name);
                                    }
                                }
                            }

                        }

                        // All PRN items share one frame, titled from lbl_PRN and appended after
                        // the subcategory frames. It makes the task section visible even when
                        // there is no other task.
                        if (prnList.Count > 0)
                        {
                            Frame fr2 = new Frame() { HasShadow = false };
                            fr2.BorderColor = Color.FromHex("#218fcc");
                            fr2.Margin = new Thickness(0, 0, 0, 10);
                            StackLayout sl1 = new StackLayout();
                            Label label1 = new Label { Text = AppResources.lbl_PRN, FontAttributes = FontAttributes.Bold, FontSize = (Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2) };
                            sl1.Children.Add(label1);

                            for (int i = 0; i < prnList.Count; i++)
                            {
                                Label clt_taskName = new Label { Text = prnList[i], FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                                clt_taskName.Margin = new Thickness(10, 0, 10, 0);
                                sl1.Children.Add(clt_taskName);
                            }
                            fr2.Content = sl1;
                            root_Task.Children.Add(fr2);
                            root_Task.IsVisible = true;
                        }

                        // Plan-wide notes go straight into root, below both sections, in their own
                        // frame.
                        if (!String.IsNullOrWhiteSpace(list.notes))
                        {
                            Frame f1 = new Frame() { HasShadow = false };
                            f1.BorderColor = Color.FromHex("#218fcc");
                            f1.Margin = new Thickness(0, 0, 0, 10);
                            StackLayout sl1 = new StackLayout();
                            Label lblCareTask = new Label { Text = AppResources.lbl_Notes1, FontAttributes = FontAttributes.Bold, FontSize = (Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2) };
                            Label clt_taskName = new Label { Text = list.notes, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                            clt_taskName.Margin = new Thickness(10, 0, 10, 0);
                            sl1.Children.Add(lblCareTask);
                            sl1.Children.Add(clt_taskName);
                            f1.Content = sl1;
                            root.Children.Add(f1);
                        }

                        // Here indexValue is the field again, the shift's position, because the
                        // loop local has gone out of scope.
                        string clientName = Shift_Summaries.shiftDetails_List[indexValue].careClientName;

                        string clockInAgree = AppResources.clockin_confirm_1 + " " + clientName + AppResources.clockin_confirm_2;

                        // A new row replaces md2, so anything the clocked-in check set on the old
                        // md2 is lost; the flag below restores the locked state.
                        md2 = new StackLayout { Orientation = StackOrientation.Horizontal };
                        md2.Children.Add(clockIn_Check);
                        md2.Children.Add(new Label { Text = clockInAgree, TextColor = Color.Black, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), VerticalOptions = LayoutOptions.Center });
                        md2.Margin = new Thickness(5, 0, 5, 0);
                        md2.GestureRecognizers.Add(checkBoxStack_Tap);
                        root.Children.Add(md2);

                        // Order matters here. Setting IsChecked raises
                        // ClockIn_Check_CheckedChanged, which enables the button, so the button is
                        // disabled afterwards.
                        if (clockedInAgree)
                        {
                            clockIn_Check.IsChecked = true;
                            btnClockIn.IsEnabled = false;
                            md2.IsEnabled = false;
                            md2.GestureRecognizers.Remove(checkBoxStack_Tap);
                        }

                        // These guards are needed because the online check has normally added the
                        // button and childStack already; skipping keeps the same view from being
                        // added twice.
                        if (!childStack.Children.Contains(btnClockIn))
                            childStack.Children.Add(btnClockIn);
                        if (!parent.Children.Contains(childStack))
                            parent.Children.Add(childStack);
                        Content = parent;
                    }
                    else
                    {
                        // No plan: the user is told, the raw reply and status are logged, and the
                        // page closes without any clock-in.
                        await DisplayAlert(AppResources.alert_message, AppResources.alert_clockin_careplanError, AppResources.alert_ok);
                        Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Client's care plan not found", new Properties()
                        {
                            { "User Email", CareWorker.Utils.Settings.Email },
                            { "Appointment Id",Shift_Summaries.shiftDetails_List[indexValue].appointmentId},
                            { "Client Location Id",Shift_Summaries.shiftDetails_List[indexValue].clientLocation},
                            { "Response",carePlanResponse},
                            { "ResponseCode",status }
                        });
                        await Navigation.PopAsync();
                    }
                    carePlanResponse = null;
                    list = null;
                    status = null;
                }

                // Reached on both the 102 path and the no-plan path; after PopAsync it only
                // affects the page that was closed.
                Content = parent;
                actIndicator2.IsRunning = false;
                actIndicator2.IsVisible = false;
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Properties()
                {
                    { "Exception ",ex.StackTrace},
                    { "Exception Message ",ex.Message},
                    { "Exception Class ","ClockInTask_Form"}
                });
                Content = parent;
                actIndicator2.IsRunning = false;
                actIndicator2.IsVisible = false;
                // Unlike a non-102 reply, an exception leaves the page open with whatever was
                // built so far.
                await DisplayAlert(AppResources.alert_message, AppResources.alert_clockin_careplanError, AppResources.alert_ok);
            }
        }

        /// <summary>
        /// Clock-in button handler. It runs the location gate, then the start-time window, then the
        /// geofence check, and sends the clock-in with an over-rule flag chosen by distance. Denied
        /// location and early taps both close the page without clocking in.
        /// </summary>
        async void ClockIn_Clicked(System.Object sender, System.EventArgs e)
        {
            Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Click on Clockin Button", new Properties()
            {
                { "User Email", CareWorker.Utils.Settings.Email }
            });

            //Check for Location Permissions
            if (Xamarin.Forms.DependencyService.Get<ICheck_LocationAccess>().GetLocationStatus())
            {
                // A true result from GetLocationStatus is handled as location unavailable: the
                // user is told, the event is logged, the page closes and nothing is sent.
                await DisplayAlert(AppResources.alert_message, AppResources.alert_location, AppResources.alert_ok);
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Geolocation is disabled! When Click on Ready-To-Drive Button", new Properties()
                {
                    { "User Email", CareWorker.Utils.Settings.Email },
                    { "Permission Status ", "Denied" }
                });
                await Navigation.PopAsync();
                return;
            }

            // The spinner covers the page for the rest of the flow; CallServiceClockInDone sets
            // Content back to parent when it finishes.
            actIndicator2.IsRunning = true;
            actIndicator2.IsVisible = true;
            Content = actIndicator2;

            var time = DateTime.Now;
            // Formatting to HH:mm and parsing back gives today's date at the current hour and
            // minute, with seconds dropped, so it can be compared with a start time parsed onto
            // today.
            DateTime currentTime = DateTime.Parse(time.ToString("HH:mm"));
            // A time-only string parses onto today's date; fromDate, if it holds only a date,
            // parses to midnight of the shift date.
            DateTime appointmentStartTime = DateTime.Parse(Shift_Summaries.shiftDetails_List[indexValue].startTime);
            DateTime appointmentStartDate = DateTime.Parse(Shift_Summaries.shiftDetails_List[indexValue].fromDate);

            DateTime checkInMin = DateTime.Parse("00:15");

            // Positive while the shift is still ahead. Example: start 09:00 and now 08:50 give 10
            // minutes, within a strCheckInOutMinutes of 15; at 08:40 the 20 minutes exceed it and
            // the tap is refused as early. After the start the difference is negative, so it
            // always passes.
            var diff = appointmentStartTime.Subtract(currentTime);
            TimeSpan? timeAllowed = TimeSpan.FromMinutes(Shift_Summaries.shiftDetails_List[indexValue].strCheckInOutMinutes);

            try
            {
                // The second test refuses a shift whose fromDate is still in the future, since
                // currentTime carries today's date.
                if ((diff <= timeAllowed) && (currentTime >= appointmentStartDate))
                {
                    bool clockInSent = false;
                    try
                    {
                        // Unparsable shift coordinates fall back to 0,0, and distance is then
                        // measured to latitude 0, longitude 0.
                        double shiftLatitude = 0, shiftLongitude = 0;
                        try
                        {
                            shiftLatitude = Double.Parse(Shift_Summaries.shiftDetails_List[indexValue].latitude, CultureInfo.InvariantCulture);
                            shiftLongitude = Double.Parse(Shift_Summaries.shiftDetails_List[indexValue].longitude, CultureInfo.InvariantCulture);
                        }
                        catch (Exception ex)
                        {
                            shiftLatitude = 0;
                            shiftLongitude = 0;
                        }

                        // Distance in miles between the shift and the caregiver; the geofence
                        // radius below is compared with it in the same unit.
                        Position shiftPosition = new Position(shiftLatitude, shiftLongitude);

                        // The caregiver's position comes from the stored Settings values, parsed
                        // with the current culture. A parse failure goes to the catch below, and
                        // the clock-in is still sent as an over-rule.
                        Position carePosition = new Position(double.Parse(CareWorker.Utils.Settings.Latitute), double.Parse(CareWorker.Utils.Settings.Longitute));

                        //Distance between location1 and location2
                        var distanceMeasured = Location.CalculateDistance(new Location(shiftPosition.Latitude, shiftPosition.Longitude), new Location(carePosition.Latitude, carePosition.Longitude), DistanceUnits.Miles);

                        // An unparsable geofence radius leaves 0. No distance is below 0, so the
                        // clock-in is then always sent with over-rule yes.
                        double distanceAgency = 0;
                        try
                        {
                            distanceAgency = Convert.ToDouble(Shift_Summaries.shiftDetails_List[indexValue].geoFenceRadiusForClockIn);
                        }
                        catch (Exception ex) { }

                        // Inside the radius the clock-in is sent with clockInOverRule no. Example:
                        // a radius of 0.5 with a measured 0.3 miles gives no; 0.7 miles gives yes.
                        if (distanceMeasured < distanceAgency)
                        {
                            await CallServiceClockInDone("no");
                            // Set right after the clock-in call, so a failing log post on its own
                            // does not lead to a second clock-in in the catch.
                            clockInSent = true;

                            // After the clock-in, a separate log entry records the caregiver's
                            // coordinates and the outcome text. It is sent only when online, and
                            // the clock-in call may already have pushed the next page.
                            if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                            {
                                using (HttpClient client = new HttpClient())
                                {
                                    FormUrlEncodedContent content2 = new FormUrlEncodedContent(new[]{
                                        new KeyValuePair<string, string>("patientId", Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID),
                                        new KeyValuePair<string, string>("latitude", carePosition.Latitude.ToString()),
                                        new KeyValuePair<string, string>("longitude", carePosition.Longitude.ToString()),
                                        new KeyValuePair<string, string>("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId),
                                        new KeyValuePair<string, string>("clockInStatus", "Clock In Success"),
                                    });
                                    // The reply is read but not used; a non-success status throws
                                    // into the catch below after the clock-in has been sent.
                                    var result2 = await client.PostAsync(Data.Constants.baseUrl + Data.Constants.logClockIn, content2);
                                    result2.EnsureSuccessStatusCode();
                                    string response2 = await result2.Content.ReadAsStringAsync();
                                }
                            }
                        }
                        else
                        {
                            // Outside the radius the clock-in still goes through, flagged yes, and
                            // the measured distance and radius are logged.
                            await CallServiceClockInDone("yes");
                            clockInSent = true;

                            Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Clock-In is not enabled from your current location", new Properties()
                            {
                                { "User Email", CareWorker.Utils.Settings.Email },
                                { "Appointment Id", Shift_Summaries.shiftDetails_List[indexValue].appointmentId },
                                { "Client Location Id",Shift_Summaries.shiftDetails_List[indexValue].clientLocation},
                                { "DistanceMeasured",distanceMeasured },
                                { "DistanceAgency",distanceAgency }
                            });

                            if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                            {
                                using (HttpClient client = new HttpClient())
                                {
                                    FormUrlEncodedContent content2 = new FormUrlEncodedContent(new[]{
                                        new KeyValuePair<string, string>("patientId", Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID),
                                        new KeyValuePair<string, string>("latitude", carePosition.Latitude.ToString()),
                                        new KeyValuePair<string, string>("longitude", carePosition.Longitude.ToString()),
                                        new KeyValuePair<string, string>("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId),
                                        new KeyValuePair<string, string>("clockInStatus", "Clock In Failed"),
                                    });
                                    var result2 = await client.PostAsync(Data.Constants.baseUrl + Data.Constants.logClockIn, content2);
                                    result2.EnsureSuccessStatusCode();
                                    string response2 = await result2.Content.ReadAsStringAsync();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logs failures of the position, distance, clock-in or log steps together
                        // with the shift ids.
                        Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception-Clock-In is not enabled", new Properties()
                        {
                            { "User Email", CareWorker.Utils.Settings.Email },
                            { "Appointment Id", Shift_Summaries.shiftDetails_List[indexValue].appointmentId },
                            { "Client Location Id",Shift_Summaries.shiftDetails_List[indexValue].clientLocation},
                            { "Exception",ex },
                            { "ExceptionMessage",ex.Message},
                            { "Line No","1117"}
                        });

                        // A failure while checking location still records the clock-in, flagged
                        // as an over-rule, unless it was already recorded.
                        if (!clockInSent)
                        {
                            await CallServiceClockInDone("yes");
                        }
                    }
                }
                else
                {
                    // Too early: the page closes without clocking in. diff.Minutes and
                    // timeAllowed.Value.Minutes are minute components only, so a gap of 1 h 20 min
                    // is logged as 20.
                    await DisplayAlert(AppResources.alert_message, AppResources.alert_clockin_earlyClockIn, AppResources.alert_ok);
                    Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Early Clock-In is not allowed for the shift", new Properties()
                    {
                        { "User Email", CareWorker.Utils.Settings.Email },
                        { "Appointment Id", Shift_Summaries.shiftDetails_List[indexValue].appointmentId },
                        { "Client Location Id",Shift_Summaries.shiftDetails_List[indexValue].clientLocation},
                        { "Current Time",currentTime.ToString("MM-dd-yyyy HH:mm tt")},
                        { "Time Difference",diff.Minutes},
                        { "Time Allowed",timeAllowed.Value.Minutes},
                        { "DateTime",DateTime.Now.ToString("MM-dd-yyyy HH:mm tt")}
                    });
                    await Navigation.PopAsync();
                }
                diff = TimeSpan.Zero;
                timeAllowed = TimeSpan.Zero;
            }

            catch (Exception ex)
            {
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Properties()
                {
                    { "Exception ",ex.StackTrace},
                    { "Exception Message ",ex.Message},
                    { "Exception Class ","ClockInTask_Form"},
                    { "Line No","1136"}
                });
            }
        }

        /// <summary>
        /// Row tap handler. sender is the row the recognizer is attached to, and its child 0 must
        /// be the CheckBox; every md2 is built with the box first. Setting IsChecked also raises
        /// the checkbox handler, which sets the same button state.
        /// </summary>
        private void CheckBoxBtn_Tapped2(object sender, EventArgs e)
        {
            try
            {
                CheckBox checkBox = (CheckBox)((StackLayout)sender).Children[0];
                if (checkBox.IsChecked == true)
                {
                    checkBox.IsChecked = false;
                    btnClockIn.IsEnabled = false;
                }
                else
                {
                    checkBox.IsChecked = true;
                    btnClockIn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Properties()
                {
                    { "Exception ",ex.StackTrace},
                    { "Exception Message ",ex.Message},
                    { "Exception Class ","ClockInTask_Form"}
                });
            }
        }

        /// <summary>
        /// Starts the platform's clock-in location updates each time the page appears.
        /// </summary>
        protected override void OnAppearing()
        {
            DependencyService.Get<IMyLocation>().Start_ClockInLocation();
        }

        protected override void OnDisappearing()
        {
            // Updates stop only while Options_Screen.flagReadyToDrive is true. A successful online
            // clock-in sets it false before the next page is pushed, so leaving the page then
            // keeps them running.
            if (Options_Screen.flagReadyToDrive.Equals(true))
            {
                DependencyService.Get<IMyLocation>().Stop_ClockInLocation();
            }
        }

        void OnClick(object sender, EventArgs e)
        {
            try
            {
                // Replaces the whole navigation stack with a new NavigationPage rooted at
                // HomePage, using the app's bar colours.
                Application.Current.MainPage = new NavigationPage(new HomePage()) { BarBackgroundColor = Color.FromHex("#393f4d"), BarTextColor = Color.White };
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Properties()
                {
                    { "Exception ",ex.StackTrace},
                    { "Exception Message ",ex.Message},
                    { "Exception Class ","ClockInTask_Form"},
                    { "Line No","1224"}
                });
            }
        }

        /// <summary>
        /// Regular-shift clocked-in check, keyed by appointmentId. Code 102 with no checkout time
        /// means clocked in and opens HomeWellness. 102 or 104 with a checkout time shows the
        /// appointment as complete. 104 with no checkout time only restyles the button on the
        /// selected date. Any other code changes nothing.
        /// </summary>
        public async Task CallServiceCheckedIn()
        {
            try
            {
                actIndicator2.IsRunning = true;
                actIndicator2.IsVisible = true;

                // The spinner replaces the page until a reply arrives; if the request fails, the
                // catch below only logs and does not restore parent.
                Content = actIndicator2;

                using (var client = new HttpClient())
                {
                    FormUrlEncodedContent content2 = new FormUrlEncodedContent(new[]{
                            new KeyValuePair<string, string>("employeeId", Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID),
                            new KeyValuePair<string, string>("sessionId", CareWorker.Utils.Settings.SessionId),
                            new KeyValuePair<string, string>("clientLocationId", Shift_Summaries.shiftDetails_List[indexValue].clientLocation),
                            new KeyValuePair<string, string>("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId),
                    });

                    var result2 = await client.PostAsync(Data.Constants.baseUrl + Data.Constants.checkCheckedIn, content2);
                    result2.EnsureSuccessStatusCode();
                    string response2 = await result2.Content.ReadAsStringAsync();

                    JsonResponseGetClockStatus list = JsonConvert.DeserializeObject<JsonResponseGetClockStatus>(response2);
                    String status = list.ResponseCode;

                    // The page is put back as soon as a reply is parsed, before its status is
                    // examined.
                    childStack.Children.Add(btnClockIn);
                    parent.Children.Add(childStack);
                    Content = parent;

                    Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Response of WS " + Data.Constants.checkCheckedIn, new Properties()
                    {
                        {"User Email", CareWorker.Utils.Settings.Email},
                        {"Response Code", list.ResponseCode},
                        {"Response Message", list.ResponseMessage},
                        {"Response", response2},
                        {"ShiftType","Regular"}
                    });

                    if (status.Equals("102"))
                    {
                        if (list.checkOutTime == null)
                        {
                            btnClockIn.BackgroundColor = Color.White; btnClockIn.TextColor = Color.Black; btnClockIn.Text = AppResources.btn_ClockedIn;
                            // clockedInAgree lets GetCarePlan lock the row it builds afterwards,
                            // since the md2 set here may be replaced.
                            md2.IsEnabled = false; clockedInAgree = true; btnClockIn.IsEnabled = false;
                            // An open check-in goes straight on to HomeWellness, pushed on top of
                            // this page.
                            await this.Navigation.PushAsync(new HomeWellness(indexValue));
                        }
                        else
                        {
                            // A checkout time means the visit is finished: the button shows the
                            // completed text and stays disabled.
                            btnClockIn.BackgroundColor = Color.White; btnClockIn.TextColor = Color.Black; clockedInAgree = true;
                            btnClockIn.Text = AppResources.btn_AppointmComplete; btnClockIn.FontAttributes = FontAttributes.Bold; btnClockIn.IsEnabled = false;
                        }
                    }
                    else if (status.Equals("104"))
                    {
                        try
                        {
                            if (list.checkOutTime == null)
                            {
                                // The button is restyled and disabled only when today's date,
                                // formatted yyyy-MM-dd, equals Calendar_Page.strValueOfDate;
                                // ticking the checkbox enables it again.
                                if (DateTime.Now.ToString("yyyy-MM-dd").Equals(Calendar_Page.strValueOfDate))
                                {
                                    btnClockIn.BackgroundColor = Color.FromHex("#393f4d"); btnClockIn.TextColor = Color.White; btnClockIn.IsEnabled = false;
                                }
                            }
                            else
                            {
                                // Already checked out: the button shows the completed text in the
                                // light green style and stays disabled.
                                btnClockIn.BackgroundColor = Color.FromHex("#def7c5"); btnClockIn.TextColor = Color.White;
                                btnClockIn.Text = AppResources.btn_AppointmComplete; btnClockIn.IsEnabled = false;
                            }
                        }
                        catch (Exception ex)
                        {
                            ex.GetBaseException();
                            Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception in WS " + Data.Constants.checkCheckedIn, new Properties()
                            {
                                {"User Email", CareWorker.Utils.Settings.Email},
                                {"Exception", ex.StackTrace},
                                {"Exception Message", ex.Message},
                                {"Line No","1336"}
                            });
                        }
                    }
                }

                actIndicator2.IsRunning = false;
                actIndicator2.IsVisible = false;
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Properties()
                {
                    { "Exception ",ex.StackTrace},
                    { "Exception Message ",ex.Message},
                    { "Exception Class ","ClockInTask_Form"},
                    { "Line No","1356"}
                });
            }
        }

        /// <summary>
        /// Facility-shift check, sent with facilityId in place of appointmentId. The 102 and 104
        /// handling matches the regular check, except that an open check-in opens Facility_Clients
        /// and the button and childStack are added only when missing.
        /// </summary>
        public async Task CallServiceCheckedIn(string facID)
        {
            try
            {
                actIndicator2.IsRunning = true;
                actIndicator2.IsVisible = true;
                Content = actIndicator2;

                using (var client = new HttpClient())
                {
                    var content2 = new FormUrlEncodedContent(new[]{
                        new KeyValuePair<string, string>("employeeId", Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID),
                        new KeyValuePair<string, string>("sessionId", CareWorker.Utils.Settings.SessionId),
                        new KeyValuePair<string, string>("clientLocationId", Shift_Summaries.shiftDetails_List[indexValue].clientLocation),
                        new KeyValuePair<string, string>("facilityId", facID) ,
                    });

                    var result2 = await client.PostAsync(Data.Constants.baseUrl + Data.Constants.checkFacilityCheckedIn, content2);
                    result2.EnsureSuccessStatusCode();
                    string response2 = await result2.Content.ReadAsStringAsync();

                    var list = JsonConvert.DeserializeObject<JsonResponseGetClockStatus>(response2);
                    string status = list.ResponseCode;

                    Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Response of WS " + Data.Constants.checkFacilityCheckedIn, new Properties()
                    {
                        {"User Email", CareWorker.Utils.Settings.Email},
                        {"Response code", list.ResponseCode},
                        {"Response Message", list.ResponseMessage},
                        {"Response", response2}
                    });

                    // The facility constructor has already added the button, so these guards keep
                    // it from being added twice.
                    if (!childStack.Children.Contains(btnClockIn))
                        childStack.Children.Add(btnClockIn);
                    if (!parent.Children.Contains(childStack))
                        parent.Children.Add(childStack);
                    Content = parent;

                    if (status.Equals("102"))
                    {
                        // md2 has children only once a confirmation row has been built, so the
                        // empty starting field is skipped. Ticking the box raises the checkbox
                        // handler, and the branches below then disable the button.
                        if (md2.Children.Count > 0)
                        {
                            clockIn_Check.IsChecked = true;
                            md2.GestureRecognizers.Remove(checkBoxStack_Tap);
                        }
                        if (list.checkOutTime == null)
                        {
                            btnClockIn.BackgroundColor = Color.White; btnClockIn.TextColor = Color.Black; btnClockIn.Text = AppResources.btn_ClockedIn;
                            md2.IsEnabled = false; btnClockIn.IsEnabled = false;

                            // An open facility check-in goes straight on to the client list for
                            // facID, pushed on top of this page.
                            await this.Navigation.PushAsync(new Facility_Clients(facID, indexValue));
                        }
                        else
                        {
                            btnClockIn.BackgroundColor = Color.White; btnClockIn.TextColor = Color.Black; btnClockIn.Text = AppResources.btn_AppointmComplete;
                            btnClockIn.FontAttributes = FontAttributes.Bold; btnClockIn.IsEnabled = false;
                        }
                    }
                    else if (status.Equals("104"))
                    {
                        try
                        {
                            if (list.checkOutTime == null)
                            {
                                // Same date rule as the regular check: the button is restyled and
                                // disabled only on the selected calendar date.
                                if (DateTime.Now.ToString("yyyy-MM-dd").Equals(Calendar_Page.strValueOfDate))
                                {
                                    btnClockIn.BackgroundColor = Color.FromHex("#393f4d"); btnClockIn.TextColor = Color.White; btnClockIn.IsEnabled = false;
                                }
                            }
                            else
                            {
                                // A checkout time here shows the completed text with black text
                                // and leaves the button disabled.
                                btnClockIn.BackgroundColor = Color.FromHex("#def7c5"); btnClockIn.TextColor = Color.Black;
                                btnClockIn.Text = AppResources.btn_AppointmComplete; btnClockIn.IsEnabled = false;
                            }
                        }
                        catch (Exception ex)
                        {
                            ex.GetBaseException();
                            Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception in WS " + Data.Constants.checkFacilityCheckedIn, new Properties()
                            {
                                {"User Email", CareWorker.Utils.Settings.Email},
                                {"Exception", ex.StackTrace},
                                {"Exception Message", ex.Message},
                                {"Line No","1469"}
                            });
                        }
                    }
                }
                actIndicator2.IsRunning = false;
                actIndicator2.IsVisible = false;
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Properties()
                {
                    { "Exception ",ex.StackTrace},
                    { "Exception Message ",ex.Message},
                    { "Exception Class ","ClockInTask_Form"},
                    { "Line No","1488"}
                });
            }
        }

        /// <summary>
        /// Sends the clock-in. overGPS is yes when the caregiver was outside the geofence or the
        /// location check failed, and no inside it. Online, it posts to the regular or facility
        /// endpoint and, on code 102, locks the page and opens the next screen. Offline, it queues
        /// a ClockInTable row and a CheckedIn record locally, so a later offline check finds the
        /// shift clocked in. Exceptions are logged and not rethrown.
        /// </summary>
        public async Task CallServiceClockInDone(string overGPS)
        {
            try
            {
                // checkedBy carries the confirmation checkbox state as Yes or No.
                string geoFenceEnabled = "No";
                if (clockIn_Check.IsChecked)
                { geoFenceEnabled = "Yes"; }

                if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                {
                    actIndicator2.IsRunning = true;
                    actIndicator2.IsVisible = true;
                    Content = actIndicator2;

                    using (var client = new HttpClient())
                    {
                        // The time is the device's local time at send, as yyyy-MM-dd HH:mm:ss.fff;
                        // the coordinates are the stored Settings strings, unparsed.
                        FormUrlEncodedContent content2 = new FormUrlEncodedContent(new[]{
                        new KeyValuePair<string, string>("inLatitude", CareWorker.Utils.Settings.Latitute),
                        new KeyValuePair<string, string>("inLongitude", CareWorker.Utils.Settings.Longitute),
                        new KeyValuePair<string, string>("sessionId", CareWorker.Utils.Settings.SessionId),
                        new KeyValuePair<string, string>("patientId", Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID),
                        new KeyValuePair<string, string>("clientLocationId", Shift_Summaries.shiftDetails_List[indexValue].clientLocation),
                        new KeyValuePair<string, string>("checkInTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")),
                        new KeyValuePair<string, string>("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId),
                        new KeyValuePair<string, string>("careClientUUID", Shift_Summaries.shiftDetails_List[indexValue].uuid),
                        new KeyValuePair<string, string>("checkedBy", geoFenceEnabled),
                        new KeyValuePair<string, string>("agencyUUID",Shift_Summaries.shiftDetails_List[indexValue].loginUUID),
                        new KeyValuePair<string, string>("clockInOverRule",  overGPS)
                        });

                        // The facility payload replaces appointmentId and careClientUUID with
                        // facilityId; the choice follows Options_Screen.isFacilityShift.
                        if (Options_Screen.isFacilityShift)
                        {
                            content2 = new FormUrlEncodedContent(new[]{
                            new KeyValuePair<string, string>("inLatitude", CareWorker.Utils.Settings.Latitute),
                            new KeyValuePair<string, string>("inLongitude", CareWorker.Utils.Settings.Longitute),
                            new KeyValuePair<string, string>("sessionId", CareWorker.Utils.Settings.SessionId),
                            new KeyValuePair<string, string>("patientId", Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID),
                            new KeyValuePair<string, string>("clientLocationId", Shift_Summaries.shiftDetails_List[indexValue].clientLocation),
                            new KeyValuePair<string, string>("checkInTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")),
                                new KeyValuePair<string, string>("facilityId",fac_ShiftId),
                            new KeyValuePair<string, string>("checkedBy", geoFenceEnabled),
                            new KeyValuePair<string, string>("agencyUUID", Shift_Summaries.shiftDetails_List[indexValue].loginUUID),
                            new KeyValuePair<string, string>("clockInOverRule",  overGPS)
                        });
                        }

                        string clockInURL = Data.Constants.checkInCompleted;
                        // The endpoint follows the same flag as the payload, so the two always
                        // match.
                        if (Options_Screen.isFacilityShift)
                        {
                            clockInURL = Data.Constants.checkInFacilityCompleted;
                        }

                        Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "PatientCheckIn/checkIn WS Called", new Properties()
                    {
                        { "User Email", CareWorker.Utils.Settings.Email },
                        { "overGPS",overGPS },
                        { "ShiftType",Options_Screen.isFacilityShift},
                        { "ClockInURL",clockInURL}
                    });

                        // This inner catch logs a failed request and lets the method continue, so
                        // the spinner is still cleared and parent restored below.
                        try
                        {
                            var result2 = await client.PostAsync(Data.Constants.baseUrl + clockInURL, content2);
                            result2.EnsureSuccessStatusCode();
                            string response2 = await result2.Content.ReadAsStringAsync();

                            var list = JsonConvert.DeserializeObject<JsonResponseGetClockStatus>(response2);

                            // Only 102 counts as success. Any other code is reported as the
                            // service being down, and the page stays open with the button as it
                            // was.
                            if (list.ResponseCode.Equals("102"))
                            {
                                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Clock in successfully", new Properties()
                                {
                                    { "User Email", CareWorker.Utils.Settings.Email },
                                    { "AppointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId},
                                    { "Client Location Id",Shift_Summaries.shiftDetails_List[indexValue].clientLocation},
                                });

                                await DisplayAlert(AppResources.alert_message, AppResources.alert_clockin_clockInSuccess, AppResources.alert_ok);
                                // Clearing flagReadyToDrive means OnDisappearing will not stop
                                // location updates when the next page is pushed.
                                Options_Screen.flagReadyToDrive = false;
                                btnClockIn.IsEnabled = false;
                                btnClockIn.Text = AppResources.btn_ClockedIn;
                                md2.IsEnabled = false;
                                btnClockIn.TextColor = Color.Black;

                                // Success opens the facility client list or the wellness page,
                                // pushed over this page.
                                if (Options_Screen.isFacilityShift)
                                {
                                    await Navigation.PushAsync(new Facility_Clients(fac_ShiftId, indexValue));
                                }
                                else
                                {
                                    await Navigation.PushAsync(new HomeWellness(indexValue));
                                }
                            }
                            else
                            {
                                await DisplayAlert(AppResources.alert_message, AppResources.alert_webServiceDown, AppResources.alert_ok);
                                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Server is down clock in Failed", new Properties()
                                {
                                    { "User Email", CareWorker.Utils.Settings.Email },
                                    { "Appointment Id",Shift_Summaries.shiftDetails_List[indexValue].appointmentId},
                                    { "Response Message",list.ResponseMessage},
                                    { "Response Code",list.ResponseCode},
                                    { "Response",response2},
                                    { "Client Location Id",Shift_Summaries.shiftDetails_List[indexValue].clientLocation},
                                });
                            }
                            response2 = null;
                            list = null;
                        }
                        catch (Exception ex)
                        {
                            Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Clock in Failed", new Properties()
                            {
                                { "User Email", CareWorker.Utils.Settings.Email },
                                { "Appointment Id",Shift_Summaries.shiftDetails_List[indexValue].appointmentId},
                                { "Exception",ex.StackTrace},
                                { "Exception Message",ex.Message},
                                { "Client Location Id",Shift_Summaries.shiftDetails_List[indexValue].clientLocation},
                                { "Line No","1636"}
                            });
                        }
                    }
                    // Runs after any push above, so the page left underneath shows parent again.
                    actIndicator2.IsRunning = false;
                    actIndicator2.IsVisible = false;
                    Content = parent;
                }
                else
                {
                    // Offline: flagOfflineSync is set on Options_Screen, and the page is restored
                    // before the row is written.
                    Options_Screen.flagOfflineSync = true;
                    actIndicator2.IsRunning = false;
                    actIndicator2.IsVisible = false;
                    Content = parent;
                    // FacilityId and AppointmentId are both stored whatever kind of shift this is,
                    // so one table row holds the fields of either request.
                    ClockInTable clockInTable = new ClockInTable
                    {
                        InLatitude = Utils.Settings.Latitute,
                        InLongitude = Utils.Settings.Longitute,
                        SessionId = Utils.Settings.SessionId,
                        PatientId = Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID,
                        ClientLocationId = Shift_Summaries.shiftDetails_List[indexValue].clientLocation,
                        CheckInTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                        FacilityId = fac_ShiftId,
                        AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId,
                        CareClientUUID = Shift_Summaries.shiftDetails_List[indexValue].uuid,
                        CheckedBy = geoFenceEnabled,
                        AgencyUUID = Shift_Summaries.shiftDetails_List[indexValue].loginUUID,
                        ClockInOverRule = overGPS
                    };
                    await dbOffline.AddClockIn(clockInTable);
                    // Offline the user sees the same success message as online, once the row has
                    // been written.
                    await DisplayAlert(AppResources.alert_message, AppResources.alert_clockin_clockInSuccess, AppResources.alert_ok);


                    // The CheckedIn record is what CallCheckedInOffline reads later. For a
                    // facility shift its FacShiftId holds the appointmentId, the same key
                    // GetFacilityCheckedInData is queried with. CheckOutTime is not set here, so
                    // the record reads as an open check-in.
                    if (Options_Screen.isFacilityShift == true)
                    {
                        CheckedIn check = new CheckedIn
                        {
                            CheckInTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                            FacShiftId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId
                        };

                        await dbOffline.AddFacilityCheckedIn(check);
                        await Navigation.PushAsync(new Facility_Clients(fac_ShiftId, indexValue));
                    }
                    else
                    {
                        // For a regular shift the record is keyed by AppointmentId, which
                        // GetCheckedIn reads in CallCheckedInOffline.
                        CheckedIn check = new CheckedIn
                        {
                            CheckInTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                            AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId
                        };

                        await dbOffline.AddCheckedIn(check);
                        await Navigation.PushAsync(new HomeWellness(indexValue));
                    }
                    Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Clock in successful from offline mode", new Properties()
                    {
                        { "User Email", CareWorker.Utils.Settings.Email }
                    });
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Properties()
                {
                    { "Exception ",ex.StackTrace},
                    { "Exception Message ",ex.Message},
                    { "Exception Class ","ClockInTask_Form"}
                });
            }
        }

        /// <summary>
        /// Offline clocked-in check for a regular shift, using the CheckedIn rows stored for the
        /// appointmentId. An empty result changes nothing and leaves clockedInAgree false. Each row
        /// with a check-in time applies its state in turn, so the last such row decides the button
        /// text.
        /// </summary>
        async Task CallCheckedInOffline()
        {
            try
            {
                ObservableCollection<CheckedIn> CheckedInData = await dbOffline.GetCheckedIn(Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                List<CheckedIn> checkInList = CheckedInData.ToList();

                // status is fixed at 102 here, so the rows are examined whenever they load.
                string status = "102";

                try
                {
                    if (status.Equals("102"))
                    {
                        foreach (var shift in checkInList)
                        {

                            // Rows with a blank check-in time are skipped entirely.
                            if (!String.IsNullOrWhiteSpace(shift.CheckInTime))
                            {
                                if (shift.CheckOutTime == null)
                                {
                                    clockedInAgree = true;
                                    btnClockIn.BackgroundColor = Color.White; btnClockIn.TextColor = Color.Black; btnClockIn.Text = AppResources.btn_ClockedIn;
                                    md2.IsEnabled = false; btnClockIn.IsEnabled = false;
                                    // PushAsync is not awaited; HomeWellness opens over this page
                                    // while the method continues.
                                    Navigation.PushAsync(new HomeWellness(indexValue));
                                }
                                else
                                {
                                    // A completed shift locks the checkbox and the row tap as well
                                    // as the row.
                                    clockedInAgree = true;
                                    md2.IsEnabled = false;
                                    clockIn_Check.IsEnabled = false;
                                    md2.GestureRecognizers.Remove(checkBoxStack_Tap);
                                    btnClockIn.BackgroundColor = Color.White; btnClockIn.TextColor = Color.Black; btnClockIn.Text = AppResources.btn_AppointmComplete;
                                    btnClockIn.FontAttributes = FontAttributes.Bold; btnClockIn.IsEnabled = false;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Properties()
                {
                    { "Exception ",ex.StackTrace},
                    { "Exception Message ",ex.Message},
                    { "Exception Class ","ClockInTask_Form"}
                });
            }
        }

        /// <summary>
        /// Facility offline check, keyed by appointmentId rather than by the facilitShiftId
        /// argument; Facility_Clients gets the fac_ShiftId field. Unlike the regular variant it
        /// leaves the confirmation row and checkbox unchanged and only restyles the button.
        /// </summary>
        async Task CallCheckedInOffline(string facilitShiftId)
        {
            try
            {
                ObservableCollection<CheckedIn> CheckedInData = await dbOffline.GetFacilityCheckedInData(Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                List<CheckedIn> checkInList = CheckedInData.ToList();

                string status = "102";

                try
                {
                    if (status.Equals("102"))
                    {
                        foreach (var shift in checkInList)
                        {

                            if (!String.IsNullOrWhiteSpace(shift.CheckInTime))
                            {
                                if (shift.CheckOutTime == null)
                                {
                                    clockedInAgree = true;
                                    btnClockIn.BackgroundColor = Color.White; btnClockIn.TextColor = Color.Black; btnClockIn.Text = AppResources.btn_ClockedIn;
                                    btnClockIn.IsEnabled = false;
                                    // Not awaited; Facility_Clients opens over this page while the
                                    // method continues.
                                    Navigation.PushAsync(new Facility_Clients(fac_ShiftId, indexValue));
                                }
                                else
                                {
                                    clockedInAgree = true;
                                    btnClockIn.BackgroundColor = Color.White; btnClockIn.TextColor = Color.Black; btnClockIn.Text = AppResources.btn_AppointmComplete;
                                    btnClockIn.FontAttributes = FontAttributes.Bold; btnClockIn.IsEnabled = false;
                                }

                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Properties()
                {
                    { "Exception ",ex.StackTrace},
                    { "Exception Message ",ex.Message},
                    { "Exception Class ","ClockInTask_Form"}
                });
            }
        }

        /// <summary>
        /// Offline care plan. It rebuilds the task, instruction and PRN sections from the
        /// Clockin_CareTask rows stored for the appointment, with the same grouping and notes
        /// handling as GetCarePlan. There is no plan-wide notes frame and no spinner. The row and
        /// button are added before the clocked-in check, so that check acts on the row already on
        /// screen.
        /// </summary>
        async Task CallTaskOffline()
        {
            try
            {
                // With no rows both sections stay hidden, so only the confirmation row and button
                // show.
                ObservableCollection<Clockin_CareTask> CheckedInData = await dbOffline.GetClockInTask(Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                List<Clockin_CareTask> list = CheckedInData.ToList();

                List<String> CareSubCatList = new List<String>();
                List<String> RTDSubCatList = new List<String>();
                List<String> prnList = new List<String>();

                Label CareTaskHeader = new Label { Text = AppResources.lbl_CareTask, FontAttributes = FontAttributes.Bold, TextColor = Color.FromHex("#393f4d"), FontSize = (Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2) };
                CareTaskHeader.FontSize = CareTaskHeader.FontSize + 1;
                root_Task.Children.Add(CareTaskHeader);

                Label InstructionsHeader = new Label { Text = AppResources.lbl_CareDetails, FontAttributes = FontAttributes.Bold, TextColor = Color.FromHex("#393f4d"), FontSize = (Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2) };
                InstructionsHeader.FontSize = InstructionsHeader.FontSize + 1;
                root_Instruct.Children.Add(InstructionsHeader);

                foreach (Clockin_CareTask plan in list)
                {
                    // Same grouping as GetCarePlan, using the stored rows' Type, PRN, SubCatId,
                    // Questions and Notes.
                    if (plan.Type.Equals("T"))
                    {
                        if (!String.IsNullOrWhiteSpace(plan.PRN))
                        {
                            prnList.Add(plan.Questions);
                            continue;
                        }
                        root_Task.IsVisible = true;
                        int indexValue = CareSubCatList.IndexOf(plan.SubCatId);
                        if (indexValue < 0)
                        {
                            CareSubCatList.Add(plan.SubCatId);
                            Frame f1 = new Frame() { HasShadow = false };
                            f1.BorderColor = Color.FromHex("#218fcc");
                            f1.Margin = new Thickness(0, 0, 0, 10);
                            StackLayout sl1 = new StackLayout();
                            Label label1 = new Label { Text = plan.SubCategory, FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2 };
                            Label clt_taskName = new Label { Text = plan.Questions, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                            clt_taskName.Margin = new Thickness(10, 0, 10, 0);
                            sl1.Children.Add(label1);
                            sl1.Children.Add(clt_taskName);

                            if (!String.IsNullOrWhiteSpace(plan.Notes))
                            {
                                Label lblNotesHeader = new Label { Text = AppResources.lbl_Notes + plan.Notes, TextColor = Color.Black, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                                lblNotesHeader.Margin = new Thickness(10, 0, 10, 0);
                                sl1.Children.Add(lblNotesHeader);
                            }

                            f1.Content = sl1;
                            root_Task.Children.Add(f1);
                        }
                        else
                        {
                            // Same positional lookup: the heading at child 0 shifts each
                            // subcategory frame by one.
                            StackLayout slIndex = (StackLayout)((ContentView)(Frame)(root_Task).Children[indexValue + 1]).Content;
                            Label clt_taskName = new Label { Text = plan.Questions, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                            clt_taskName.Margin = new Thickness(10, 0, 10, 0);
                            if (!String.IsNullOrWhiteSpace(plan.Notes))
                            {
                                Label toBeMovedLabel = (Label)slIndex.Children[slIndex.Children.Count - 1];
                                slIndex.Children.Remove(toBeMovedLabel);
                                slIndex.Children.Add(clt_taskName);
                                slIndex.Children.Add(toBeMovedLabel);
                            }
                            else
                            {
                                slIndex.Children.Add(clt_taskName);
                            }
                        }
                    }
                    else
                    {
                        root_Instruct.IsVisible = true;
                        int indexValue = RTDSubCatList.IndexOf(plan.SubCatId);
                        if (indexValue < 0)
                        {
                            RTDSubCatList.Add(plan.SubCatId);
                            Frame f1 = new Frame() { HasShadow = false };
                            f1.BorderColor = Color.FromHex("#218fcc");
                            f1.Margin = new Thickness(0, 0, 0, 10);
                            StackLayout sl1 = new StackLayout();
                            Label label1 = new Label { Text = plan.SubCategory, FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2 };
                            Label instruct_name = new Label { Text = plan.Questions, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                            instruct_name.Margin = new Thickness(10, 0, 10, 0);
                            sl1.Children.Add(label1);
                            sl1.Children.Add(instruct_name);

                            if (!String.IsNullOrWhiteSpace(plan.Notes))
                            {
                                Label lblNotesHeader = new Label { Text = AppResources.lbl_Notes + plan.Notes, TextColor = Color.Black, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                                lblNotesHeader.Margin = new Thickness(10, 0, 10, 0);
                                sl1.Children.Add(lblNotesHeader);
                            }

                            f1.Content = sl1;
                            root_Instruct.Children.Add(f1);
                        }
                        else
                        {
                            // Same lookup for instructions: subcategory n in RTDSubCatList is
                            // root_Instruct.Children[n + 1].
                            StackLayout slIndex = (StackLayout)((ContentView)(Frame)(root_Instruct).Children[indexValue + 1]).Content;
                            Label instruct_name = new Label { Text = plan.Questions, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                            instruct_name.Margin = new Thickness(10, 0, 10, 0);
                            if (!String.IsNullOrWhiteSpace(plan.Notes))
                            {
                                Label toBeMovedLabel = (Label)slIndex.Children[slIndex.Children.Count - 1];
                                slIndex.Children.Remove(toBeMovedLabel);
                                slIndex.Children.Add(instruct_name);
                                slIndex.Children.Add(toBeMovedLabel);
                            }
                            else
                            {
                                slIndex.Children.Add(instruct_name);
                            }
                        }
                    }
                }

                // Stored PRN tasks share one frame after the subcategory frames, as in
                // GetCarePlan.
                if (prnList.Count > 0)
                {
                    Frame fr2 = new Frame() { HasShadow = false };
                    fr2.BorderColor = Color.FromHex("#218fcc");
                    fr2.Margin = new Thickness(0, 0, 0, 10);
                    StackLayout sl1 = new StackLayout();
                    Label label1 = new Label { Text = AppResources.lbl_PRN, FontAttributes = FontAttributes.Bold, FontSize = (Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2) };
                    sl1.Children.Add(label1);

                    for (int i = 0; i < prnList.Count; i++)
                    {
                        Label clt_taskName = new Label { Text = prnList[i], FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                        clt_taskName.Margin = new Thickness(10, 0, 10, 0);
                        sl1.Children.Add(clt_taskName);
                    }
                    fr2.Content = sl1;
                    root_Task.Children.Add(fr2);
                    root_Task.IsVisible = true;
                }



                string clientName = Shift_Summaries.shiftDetails_List[indexValue].careClientName;

                string clockInAgree = AppResources.clockin_confirm_1 + " " + clientName + AppResources.clockin_confirm_2;

                // The row is built before the check runs, so a clocked-in result locks this row
                // directly.
                md2 = new StackLayout { Orientation = StackOrientation.Horizontal };
                md2.Children.Add(clockIn_Check);
                md2.Children.Add(new Label { Text = clockInAgree, TextColor = Color.Black, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), VerticalOptions = LayoutOptions.Center });
                md2.Margin = new Thickness(5, 0, 5, 0);
                md2.GestureRecognizers.Add(checkBoxStack_Tap);
                root.Children.Add(md2);


                // Added before the check, so the check's styling applies to the button on the
                // page.
                childStack.Children.Add(btnClockIn);
                parent.Children.Add(childStack);

                // The check is not awaited. If the connection has come back, the server check is
                // used instead of the stored rows.
                if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                {
                    CallServiceCheckedIn();
                }
                else
                {
                    CallCheckedInOffline();
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Properties()
                {
                    { "Exception ",ex.StackTrace},
                    { "Exception Message ",ex.Message},
                    { "Exception Class ","ClockInTask_Form"}
                });
            }
        }
    }
}
