/*
 * Shows the clients of one facility shift as a list of tappable cards, each with start and end
 * time, name, avatar and task-status icon, and records each client's attendance. OnAppearing
 * clears the list and rebuilds it from the web service when the device has internet, or from the
 * local database otherwise. Both loaders fill the static shiftDetails_List in the same order as
 * the cards in rootLayout, and they upsert each client into Shift_Summaries.shiftDetails_List. The
 * attendance handlers depend on that shared order: they find a client's position in
 * shiftDetails_List and use it to reach the matching card. A tap on a white card opens the task
 * page, the clock-out frame at the end opens the comments page, and the absent flow goes through a
 * reason panel declared in the page's XAML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using CareWorker.Data;
using CareWorker.LocalDB;
using CareWorker.LocalDB.Tables;
using CareWorker.Models.RequestJSON;
using CareWorker.Models.ResponseJSON;
using CareWorker.Resources;
using CareWorker.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Segment;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CareWorker.Views.Home.Views_Shifts.ShiftOptions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Facility_Clients : ContentPage
    {
        Grid root = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
        /// <summary>
        /// One recognizer is shared by every client card. Tap_Tapped tells the cards apart by the
        /// ClassId of the Frame that raised it, and that ClassId holds the appointment id.
        /// </summary>
        TapGestureRecognizer tap = new TapGestureRecognizer();
        /// <summary>
        /// Static, so every instance of this page shares it. Each successful load clears it and
        /// then adds one entry per card in display order, so an entry's index equals its card's
        /// index in rootLayout.
        /// </summary>
        public static List<ShiftDetailsModel> shiftDetails_List = new List<ShiftDetailsModel>();
        /// <summary>
        /// Attached only to the clock-out frame, which each loader appends after the last client
        /// card.
        /// </summary>
        TapGestureRecognizer tap_ClockOut = new TapGestureRecognizer();
        /// <summary>
        /// Set only by the two-argument constructor; the offline loader and the offline branches of
        /// both attendance handlers read it.
        /// </summary>
        DBConnection dbOffline;
        /// <summary>
        /// Leaves facShiftId empty, dbOffline null and neither tap handler subscribed, so cards
        /// built by this instance do not respond to taps.
        /// </summary>
        public Facility_Clients()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The facility shift whose clients are listed. It is sent to the web service, used as the
        /// local lookup key, and passed on to the task page and the clock-out page.
        /// </summary>
        string facShiftId = "";
        /// <summary>
        /// The reason text chosen in the absent panel. BtnAttendance_Option_Clicked sets it, and it
        /// is cleared on cancel, on deselect and after a successful save. It is null until a choice
        /// is first made on this page.
        /// </summary>
        string absent_Reason;

        /// <summary>
        /// Not used for the client list itself; it is only passed through to OtherComments when the
        /// clock-out frame is tapped.
        /// </summary>
        int indexValue;
        public Facility_Clients(string facShiftId, int indexValue)
        {
            InitializeComponent();
            this.facShiftId = facShiftId;
            this.indexValue = indexValue; try
            {dbOffline = DBConnection.DefaultManager;
                // Records a screen view tagged as a facility shift. If this call throws, the catch
                // tracks the exception and the two handler subscriptions below it are skipped.
                Analytics.Client.Screen(Settings.EmployeUUID, "Client List Screen", new Segment.Model.Properties { { "type", "Caregiver App" } ,

                 {"ShiftType", "Facility"}});
                // Handlers are subscribed here, once per page instance. OnAppearing rebuilds the
                // cards and reattaches these same recognizers every time, yet each tap still runs
                // its handler only once.
                tap.Tapped += Tap_Tapped;
                tap_ClockOut.Tapped += Tap_ClockOut;
            }catch(Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message } ,{ "Exception Class ", "HomeCare_ClientList" }, { "Line No","88"}});
            }
        }

        /// <summary>
        /// Runs every time the page becomes visible, including on return from the task or
        /// attendance pages. The cards and shiftDetails_List are therefore rebuilt from current
        /// data on each appearance.
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                // Clearing first keeps rootLayout's children and shiftDetails_List aligned by
                // index. Stale cards left in place would shift every index the attendance handlers
                // use.
                rootLayout.Children.Clear();

                // The loader is started without being awaited, so OnAppearing returns at once and
                // the cards appear when the load finishes. Each loader catches its own exceptions
                // and hides its own overlay.
                if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                {
                    GetClientList();
                }
                else
                {GetOfflineClientList();}
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message } ,{ "Exception Class ", "HomeCare_ClientList" }, { "Line No","114"}});
            }
        }
        /// <summary>
        /// Opens HomeWellness for the tapped card. Only white cards navigate. A card marked absent
        /// is pink, so a tap on it does nothing, even though it still carries the recognizer the
        /// loader attached.
        /// </summary>
        void Tap_Tapped(object sender, EventArgs e)
        {
            try
            {
                var str = (Frame)sender;
                if (str.BackgroundColor == Color.White)
                {
                    string selected_id = str.ClassId;
                    int index = 0;
                    // Matches by the appointment id taken from the card's ClassId. If no entry
                    // matches, shift[0] throws and the catch below only records the exception in
                    // analytics.
                    var shift = shiftDetails_List.Where(arg => arg.appointmentId.Equals(selected_id)).ToList();
                    // HomeWellness reads Shift_Summaries.shiftDetails_List, where the loader
                    // upserted this client, so it receives the position in that list.
                    index = Shift_Summaries.shiftDetails_List.IndexOf(shift[0]);
                    Navigation.PushAsync(new HomeWellness(facShiftId, index));
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message } ,{ "Exception Class ", "HomeCare_ClientList" }, { "Line No","149"}});
            }
        }
        /// <summary>
        /// Pushes the notification form. Any exception raised synchronously by the push is recorded
        /// in analytics and is not shown to the user.
        /// </summary>
        void OnNotificationCLick(object sender, EventArgs e)
        {
            try
            {
                Navigation.PushAsync(new Notification_Form());
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message } ,{ "Exception Class ", "HomeCare_ClientList" }, { "Line No","167"}});
            }
        }
        /// <summary>
        /// Posts the facility shift id to the facility-clients service. When the response code is
        /// "102", it rebuilds the cards from the returned clients, sorted by start time. Any other
        /// code draws nothing, leaving rootLayout as OnAppearing cleared it and shiftDetails_List
        /// holding the previous load's entries. A network, HTTP-status or parsing exception is
        /// tracked and only hides the overlay.
        /// </summary>
        public async Task GetClientList()
        {
            try
            {
                // The overlay covers the page while loading. It is hidden both on the normal path
                // and in the catch.
                overlay.IsVisible = true;

                // A new HttpClient is created and disposed for each call.
                using (var client = new HttpClient())
                {
                    var mediaType = "application/json";
                    JObject Json = new JObject();
                    // The request body is a one-field JSON object holding only the facility shift
                    // id.
                    Json.Add("facilityShiftId", facShiftId);
                    var response = await client.PostAsync(Constants.baseUrl + Constants.getAllFacilityClients,
                     new StringContent(Json.ToString(), Encoding.UTF8, mediaType));
                    // Throws HttpRequestException for a non-success HTTP status. Control then goes
                    // to the catch before anything is parsed or drawn.
                    response.EnsureSuccessStatusCode();
                    string result = await response.Content.ReadAsStringAsync();
                    JsonResponse_ClientModel jsonResponse = JsonConvert.DeserializeObject<JsonResponse_ClientModel>(result);
                    // Logs the raw response text and the client count. jsonResponse.list is read
                    // here, before the response code is checked.
                    Analytics.Client.Track(Settings.EmployeUUID, "Response of WS " + Constants.getAllFacilityClients
                        , new Segment.Model.Properties { { "User Email", Settings.Email },
                        {"Response Message",jsonResponse.ResponseMessage },
                        { "Response Code", jsonResponse.ResponseCode },
                        { "Response", result },
                        {"TotalClients",jsonResponse.list.Length }
                    });

                    if (jsonResponse.ResponseCode.Equals("102"))
                    {
                        // Cleared only after a "102" response, just before cards are added.
                        // Indexes in this list therefore start at zero together with the new
                        // cards.
                        shiftDetails_List.Clear();


                        int index = 0;
                        // Sorts by the startTime string using the default string comparison, not
                        // by a parsed time. Cards come out in time order only when the service's
                        // strings sort that way, as a fixed-width 24-hour format does.
                        jsonResponse.list = jsonResponse.list.OrderBy(o => o.startTime).ToList().ToArray();
                        foreach (var str in jsonResponse.list)
                        {

                            string imgUri = "";
                            // A null, empty or whitespace imgUrl falls back to the fixed default
                            // avatar URI.
                            if (!string.IsNullOrWhiteSpace(str.imgUrl))
                            {
                                imgUri = str.imgUrl;
                            }
                            else
                            {
                                imgUri = "http://www.placeholder-site.example/admin-content/thumbs/nouser.jpg";
                            }
                            Frame strFram = new Frame
                            {
                                HasShadow = false,
                                BorderColor = Color.Gray,
                                CornerRadius = 0
                            };
                            // The card's ClassId carries the appointment id, which Tap_Tapped
                            // reads to find the client.
                            strFram.ClassId = str.appointmentId;
                            strFram.GestureRecognizers.Add(tap);

                            StackLayout stclMain = new StackLayout
                            {
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.FillAndExpand
                            };
                            // new Uri throws UriFormatException for a malformed address. Starting
                            // from the default image and catching here means one bad imgUrl only
                            // costs that client its avatar and does not abort the whole list.
                            var img = ImageSource.FromUri(new Uri("http://www.placeholder-site.example/admin-content/thumbs/nouser.jpg"));
                            try
                            {
                                img = ImageSource.FromUri(new Uri(imgUri));
                            }
                            catch (Exception e)
                            {
                                img = ImageSource.FromUri(new Uri("http://www.placeholder-site.example/admin-content/thumbs/nouser.jpg"));
                            }
                            // A CornerRadius of 30 on a 60 by 60 frame, with clipping on, turns
                            // the avatar into a circle.
                            Frame frame = new Frame
                            {

                                CornerRadius = 30,
                                HeightRequest = 60,
                                WidthRequest = 60,
                                HorizontalOptions = LayoutOptions.Center,
                                Padding = 0,
                                IsClippedToBounds = true

                            };
                            var imgFrame = new Image { Source = img, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
                            frame.Content = imgFrame;
                            // Splits the client name at commas and shows the first two parts on
                            // two lines; "Last, First" becomes "Last," with " First" below it. A
                            // name with no comma makes strArr[1] throw. That ends the loop through
                            // the outer catch, and the cards already added stay on the page.
                            var strArr = str.careClientName.Split(',');
                            stclMain.Children.Add(frame);
                            Label lblName = new Label { Text = strArr[0] + ",\n" + strArr[1] };
                            lblName.TextColor = Color.Black;

                            StackLayout stclUpdate = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.FillAndExpand };
                            // The task icon starts red and is replaced below according to the task
                            // counts.
                            Image imgTask = new Image { Source = "red_circle.png", HeightRequest = 20, WidthRequest = 20 };
                            int totalTask = 0;
                            int compleTask = 0;
                            // A blank count is treated as zero. A non-numeric value makes
                            // int.Parse throw, which ends the load through the outer catch.
                            if (!string.IsNullOrWhiteSpace(str.totalTask))
                            {
                                totalTask = int.Parse(str.totalTask);
                            }
                            if (!string.IsNullOrWhiteSpace(str.completeTask))
                            {
                                compleTask = int.Parse(str.completeTask);
                            }
                            // Icon rule: equal counts give green, including 0 of 0 when both
                            // fields are blank. Some but not all tasks done gives orange, for
                            // example 2 of 5. No tasks done while some are pending keeps red, for
                            // example 0 of 5.
                            if (totalTask == compleTask)
                            {
                                imgTask.Source = "green_circle.png";
                            }
                            else
                            {
                                if (compleTask != 0)
                                    imgTask.Source = "orange.png";
                            }

                            stclUpdate.Children.Add(imgTask);
                            stclUpdate.Children.Add(lblName);
                            stclMain.Children.Add(stclUpdate);

                            strFram.Content = stclMain;


                            // This grid becomes the card's final layout. It has an auto-sized time
                            // column, then name and status in two star shares, then the avatar in
                            // one star share. The attendance button, when present, goes in row 1
                            // across all three columns.
                            Grid grid = new Grid();
                            grid.ClassId = str.appointmentId;
                            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                            // DateTime.Parse uses the device culture, and "hh:mm tt" gives 12-hour
                            // time, so a start of 14:05 shows as 02:05 PM. The AM/PM text follows
                            // the culture.
                            Label lblStartTime = new Label { Text = DateTime.Parse(str.startTime).ToString("hh:mm tt") };
                            lblStartTime.FontAttributes = FontAttributes.Bold;
                            lblStartTime.ClassId = str.appointmentId;
                            lblStartTime.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

                            // The time_to resource text is put directly in front of the formatted
                            // end time.
                            Label lblEndTime = new Label { Text = AppResources.time_to + DateTime.Parse(str.endTime).ToString("hh:mm tt") };
                            lblEndTime.TextColor = Color.Black;
                            lblEndTime.FontSize = 12;
                            lblEndTime.ClassId = str.appointmentId;

                            Label lblPatient = new Label { Text = str.careClientName };
                            lblPatient.FontAttributes = FontAttributes.Bold;
                            lblPatient.ClassId = str.appointmentId;
                            lblPatient.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

                            StackLayout stclTime = new StackLayout { ClassId = str.appointmentId };

                            StackLayout stclTasktatus = new StackLayout { HorizontalOptions = LayoutOptions.CenterAndExpand };

                            StackLayout stclTask = new StackLayout { Orientation = StackOrientation.Horizontal };
                            Label lbltask = new Label { Text = AppResources.btn_TaskStatus };
                            stclTask.Children.Add(lbltask);
                            lbltask.FontSize = 12;
                            stclTask.Children.Add(imgTask);

                            stclTime.Children.Add(lblStartTime);
                            stclTime.Children.Add(lblEndTime);

                            stclTasktatus.Children.Add(lblPatient);
                            stclTasktatus.Children.Add(stclTask);

                            // Grid children are added in this order: time, then name and status,
                            // then avatar, then the attendance button. The save handler relies on
                            // the button being the grid's last child.
                            grid.Children.Add(stclTime, 0, 0);
                            grid.Children.Add(stclTasktatus, 1, 0);
                            grid.Children.Add(frame, 2, 0);

                            // White is both the default look and the only state Tap_Tapped treats
                            // as navigable. The card turns pink only for a recorded absence.
                            strFram.BackgroundColor = Color.White;
                            Button btnAtt = new Button();
                            // The attendance button exists only while no task is complete. Once
                            // any task is done, the card has no button and cannot be marked absent
                            // from this page.
                            if (compleTask == 0)
                            {
                                btnAtt.Text = AppResources.btn_MarkAbsent;
                                btnAtt.BorderWidth = 2;
                                btnAtt.BorderColor = Color.Red;
                                btnAtt.TextColor = Color.Red;
                                // The button's colors double as its state. A pink background means
                                // the client is not marked absent, and BtnAttendance_Clicked
                                // checks this exact color to open the reason panel.
                                btnAtt.BackgroundColor = Color.FromHex("#FFE7F4");
                                btnAtt.ClassId = str.appointmentId;
                                // A blank isAttend, or "yes", keeps the white card and the red
                                // button. Any other value, compared case-sensitively, shows a
                                // recorded absence: a pink card and a light green button whose
                                // next click marks the client present.
                                if (string.IsNullOrWhiteSpace(str.isAttend))
                                {
                                    strFram.BackgroundColor = Color.White;
                                }
                                else
                                {
                                    if (str.isAttend.Equals("yes"))
                                    {
                                        strFram.BackgroundColor = Color.White;
                                    }
                                    else
                                    {
                                        strFram.BackgroundColor = Color.FromHex("#FFE7F4");
                                        btnAtt.Text = AppResources.btn_MarkAbsent;
                                        btnAtt.BorderWidth = 2;
                                        btnAtt.BorderColor = Color.Green;
                                        btnAtt.TextColor = Color.Green;
                                        btnAtt.BackgroundColor = Color.LightGreen;
                                    }
                                }
                                // Every rebuild creates new buttons, so each button is subscribed
                                // exactly once.
                                btnAtt.Clicked += BtnAttendance_Clicked;
                                grid.Children.Add(btnAtt, 0, 1);
                                Grid.SetColumnSpan(btnAtt, 3);
                            }
                            strFram.Content = grid;
                            // The card is appended in the same iteration as its shiftDetails_List
                            // entry two lines below, which keeps their indexes equal.
                            rootLayout.Children.Add(strFram);
                            index++;
                            shiftDetails_List.Add(str);


                            // Upserts the client into Shift_Summaries.shiftDetails_List by
                            // appointment id. An existing entry is replaced in place, keeping its
                            // position; otherwise the client is appended. Tap_Tapped depends on
                            // this, because it looks the client up in that list to get the index
                            // for HomeWellness.
                            var shift = Shift_Summaries.shiftDetails_List.Where(arg => arg.appointmentId.Equals(str.appointmentId)).ToList();
                            if (shift.Count <= 0)
                            {
                                Shift_Summaries.shiftDetails_List.Add(str);
                            }
                            else
                            {
                                int indexs = Shift_Summaries.shiftDetails_List.IndexOf(shift[0]);
                                Shift_Summaries.shiftDetails_List[indexs] = str;
                            }
                        }
                        // The clock-out frame is added after all cards, so its index never
                        // collides with a shiftDetails_List entry. It is drawn only when the
                        // response code was "102".
                        Frame frameClockOut = new Frame
                        {
                            HasShadow = false,
                            BorderColor = Color.FromHex("#393f4d"),
                            HorizontalOptions = LayoutOptions.Center,
                            Margin = new Thickness(0, 25, 0, 0)
                        };
                        StackLayout stlClocreOut = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal
                        };
                        Image ClockOutIm = new Image { HeightRequest = 40, WidthRequest = 40 };

                        ClockOutIm.Source = "clockout_enabled.png";
                        frameClockOut.GestureRecognizers.Add(tap_ClockOut);

                        Label lblClockOut = new Label { Text = AppResources.btn_CLOCKOUT, FontSize = 17, FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.Center };
                        stlClocreOut.Children.Add(ClockOutIm);
                        stlClocreOut.Children.Add(lblClockOut);

                        frameClockOut.Content = stlClocreOut;

                        rootLayout.Children.Add(frameClockOut);
                    }
                }
                // Reached for every response code, including codes that drew nothing.
                overlay.IsVisible = false;

            }
            catch (Exception ex)
            {
                // Tracks the exception and hides the overlay. Cards built before the failure stay
                // on the page.
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message } ,{ "Exception Class ", "HomeCare_ClientList" }, { "Line No","496"}});
                overlay.IsVisible = false;
            }
        }
        /// <summary>
        /// Builds the same cards from rows stored locally for this facility shift, adding task
        /// results and attendance recorded offline on top of the stored values. Each row is copied
        /// into a ShiftDetailsModel so the shared lists and the attendance handlers behave as after
        /// an online load. With no stored rows nothing is drawn, not even the clock-out frame, and
        /// shiftDetails_List keeps its previous entries.
        /// </summary>
        public async Task GetOfflineClientList()
        {
            // Set before the try and hidden after the catch, so the overlay is cleared on success,
            // on no rows and on failure alike.
            overlay.IsVisible = true;
            try
            {
                // Needs dbOffline, which only the two-argument constructor sets. A null reference
                // here is caught below.
                var jsonResponse = (await dbOffline.GetClientsList(facShiftId)).ToList();

                if (jsonResponse.Count > 0)
                {
                    shiftDetails_List.Clear();


                    int index = 0;
                    // Same ordering rule as the online list: rows are sorted by the StartTime
                    // string.
                    jsonResponse = jsonResponse.OrderBy(o => o.StartTime).ToList();
                    foreach (var str in jsonResponse)
                    {

                        string imgUri = "";
                        if (!string.IsNullOrWhiteSpace(str.ImgUrl))
                        {
                            imgUri = str.ImgUrl;
                        }
                        else
                        {
                            imgUri = "http://www.placeholder-site.example/admin-content/thumbs/nouser.jpg";
                        }
                        Frame strFram = new Frame
                        {
                            HasShadow = false,
                            BorderColor = Color.Gray,
                            CornerRadius = 0
                        };
                        strFram.ClassId = str.AppointmentId;
                        strFram.GestureRecognizers.Add(tap);

                        StackLayout stclMain = new StackLayout
                        {
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.FillAndExpand
                        };
                        var img = ImageSource.FromUri(new Uri("http://www.placeholder-site.example/admin-content/thumbs/nouser.jpg"));
                        try
                        {
                            img = ImageSource.FromUri(new Uri(imgUri));
                        }
                        catch (Exception e)
                        {
                            img = ImageSource.FromUri(new Uri("http://www.placeholder-site.example/admin-content/thumbs/nouser.jpg"));
                        }
                        Frame frame = new Frame
                        {

                            CornerRadius = 30,
                            HeightRequest = 60,
                            WidthRequest = 60,
                            HorizontalOptions = LayoutOptions.Center,
                            Padding = 0,
                            IsClippedToBounds = true

                        };
                        var imgFrame = new Image { Source = img, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
                        frame.Content = imgFrame;
                        var strArr = str.CareClientName.Split(',');
                        stclMain.Children.Add(frame);
                        Label lblName = new Label { Text = strArr[0] + ",\n" + strArr[1] };

                        StackLayout stclUpdate = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.FillAndExpand };
                        Image imgTask = new Image { Source = "red_circle.png", HeightRequest = 20, WidthRequest = 20 };
                        int totalTask = 0;
                        int compleTask = 0;
                        if (!string.IsNullOrWhiteSpace(str.TotalTask))
                        {
                            totalTask = int.Parse(str.TotalTask);
                        }
                        if (!string.IsNullOrWhiteSpace(str.CompleteTask))
                        {
                            compleTask = int.Parse(str.CompleteTask);
                        }
                        // Adds locally saved task answers to the stored completed count. Each
                        // entry of the first returned record's ListTaskYesNo with a blank isPRN
                        // counts as one more completed task. For example, a stored CompleteTask of
                        // "1" plus two such entries gives 3. Records after the first are not read.
                        var sucess_activity = (await dbOffline.GetSelectedTasks(str.AppointmentId)).ToList();
                        if (sucess_activity.Count > 0)
                        {
                            foreach (var sub in sucess_activity[0].ListTaskYesNo)
                            {
                                if (string.IsNullOrWhiteSpace(sub.isPRN))
                                {
                                    compleTask++;
                                }
                            }
                        }
                        // TotalTask is parsed again to the same value as above. The comparison
                        // below therefore pits the stored total against the merged completed
                        // count.
                        if (!string.IsNullOrWhiteSpace(str.TotalTask))
                        {
                            totalTask = int.Parse(str.TotalTask);
                        }

                        // Same color rule as online, but with the merged count. A total of 3 with
                        // a stored 1 plus two local entries gives green.
                        if (totalTask == compleTask)
                        {
                            imgTask.Source = "green_circle.png";
                        }
                        else
                        {
                            if (compleTask != 0)
                                imgTask.Source = "orange.png";
                        }

                        stclUpdate.Children.Add(imgTask);
                        stclUpdate.Children.Add(lblName);
                        stclMain.Children.Add(stclUpdate);

                        strFram.Content = stclMain;


                        Grid grid = new Grid();
                        grid.ClassId = str.AppointmentId;
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                        Label lblStartTime = new Label { Text = DateTime.Parse(str.StartTime).ToString("hh:mm tt") };
                        lblStartTime.FontAttributes = FontAttributes.Bold;
                        lblStartTime.ClassId = str.AppointmentId;
                        lblStartTime.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

                        Label lblEndTime = new Label { Text = AppResources.time_to + DateTime.Parse(str.EndTime).ToString("hh:mm tt") };
                        lblEndTime.TextColor = Color.Black;
                        lblEndTime.FontSize = 12;
                        lblEndTime.ClassId = str.AppointmentId;

                        Label lblPatient = new Label { Text = str.CareClientName };
                        lblPatient.FontAttributes = FontAttributes.Bold;
                        lblPatient.ClassId = str.AppointmentId;
                        lblPatient.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

                        StackLayout stclTime = new StackLayout { ClassId = str.AppointmentId };

                        StackLayout stclTasktatus = new StackLayout { HorizontalOptions = LayoutOptions.CenterAndExpand };

                        StackLayout stclTask = new StackLayout { Orientation = StackOrientation.Horizontal };
                        Label lbltask = new Label { Text = AppResources.btn_TaskStatus };
                        stclTask.Children.Add(lbltask);
                        lbltask.FontSize = 12;
                        stclTask.Children.Add(imgTask);

                        stclTime.Children.Add(lblStartTime);
                        stclTime.Children.Add(lblEndTime);

                        stclTasktatus.Children.Add(lblPatient);
                        stclTasktatus.Children.Add(stclTask);

                        grid.Children.Add(stclTime, 0, 0);
                        grid.Children.Add(stclTasktatus, 1, 0);
                        grid.Children.Add(frame, 2, 0);

                        strFram.BackgroundColor = Color.White;
                        // Here the button is created only inside this branch. Cards with any
                        // completed task, including tasks completed offline, get no button.
                        if (compleTask == 0)
                        {
                            Button btnAtt = new Button();
                            btnAtt.Text = AppResources.btn_MarkAbsent;
                            btnAtt.BorderWidth = 2;
                            btnAtt.BorderColor = Color.Red;
                            btnAtt.TextColor = Color.Red;
                            btnAtt.BackgroundColor = Color.FromHex("#FFE7F4");
                            btnAtt.ClassId = str.AppointmentId;

                            // A locally stored attendance record overrides the row's IsAttend, and
                            // only its first record is used. An absence or presence saved offline
                            // therefore shows up when the page reappears, and the value also flows
                            // into the copied model below.
                            var attendance_temp = (await dbOffline.Get_Fac_CL_Attendance(str.AppointmentId));
                            if(attendance_temp.Count > 0)
                            {
                                str.IsAttend = attendance_temp[0].IsAttend;
                            }

                            if (string.IsNullOrWhiteSpace(str.IsAttend))
                            {
                                strFram.BackgroundColor = Color.White;
                            }
                            else
                            {
                                if (str.IsAttend.Equals("yes"))
                                {
                                    strFram.BackgroundColor = Color.White;
                                }
                                else
                                {
                                    strFram.BackgroundColor = Color.FromHex("#FFE7F4");
                                    btnAtt.Text = AppResources.btn_MarkAbsent;
                                    btnAtt.BorderWidth = 2;
                                    btnAtt.BorderColor = Color.Green;
                                    btnAtt.TextColor = Color.Green;
                                    btnAtt.BackgroundColor = Color.LightGreen;
                                }
                            }
                            btnAtt.Clicked += BtnAttendance_Clicked;
                            grid.Children.Add(btnAtt, 0, 1);
                            Grid.SetColumnSpan(btnAtt, 3);
                        }
                        strFram.Content = grid;
                        rootLayout.Children.Add(strFram);
                        index++;
                        // The row is copied into the model the rest of the page uses. isClockedIn
                        // is always false here. completeTask keeps the stored string, not the
                        // count merged above.
                        ShiftDetailsModel tempObj = new ShiftDetailsModel();
                        tempObj.isClockedIn = false;
                        tempObj.loginUUID = str.LoginUUID;
                        tempObj.uuid = str.Uuid;
                        tempObj.clientLocation = str.ClientLocation;
                        tempObj.address = str.Address;
                        tempObj.agencyContactNo = str.AgencyContactNo;
                        tempObj.appointmentId = str.AppointmentId;
                        tempObj.latitude = str.Latitude;
                        tempObj.longitude = str.Longitude;
                        tempObj.caregiverUUID = str.CaregiverUUID;
                        tempObj.caregiverName = str.CaregiverName;
                        tempObj.caregiverImageUrl = str.CaregiverImageUrl;
                        tempObj.careClientName = str.CareClientName;
                        tempObj.startTime = str.StartTime;
                        tempObj.fromDate = str.FromDate;
                        tempObj.toDate = str.ToDate;
                        tempObj.imgUrl = str.ImgUrl;
                        tempObj.endTime = str.EndTime;

                        // The facility shift id comes from this page, not from the stored row.
                        tempObj.facilityShiftId = facShiftId;
                        tempObj.totalTask = str.TotalTask;
                        tempObj.completeTask = str.CompleteTask;
                        tempObj.isAttend = str.IsAttend;
                        tempObj.isAttendReason = str.AbsentReasons;
                        tempObj.isVitalReceive = str.IsVitalRecieve;

                        // Appended in the same iteration as the card, which keeps the
                        // shiftDetails_List and rootLayout indexes aligned.
                        shiftDetails_List.Add(tempObj);


                        // The summary list receives the copied model, which replaces any existing
                        // entry for the same appointment in place.
                        var shift = Shift_Summaries.shiftDetails_List.Where(arg => arg.appointmentId.Equals(str.AppointmentId)).ToList();
                        if (shift.Count <= 0)
                        {
                            Shift_Summaries.shiftDetails_List.Add(tempObj);
                        }
                        else
                        {
                            int indexs = Shift_Summaries.shiftDetails_List.IndexOf(shift[0]);
                            Shift_Summaries.shiftDetails_List[indexs] = tempObj;
                        }
                    }
                    // Drawn only when at least one stored row exists.
                    Frame frameClockOut = new Frame
                    {
                        HasShadow = false,
                        BorderColor = Color.FromHex("#393f4d"),
                        HorizontalOptions = LayoutOptions.Center,
                        Margin = new Thickness(0, 25, 0, 0)
                    };
                    StackLayout stlClocreOut = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal
                    };
                    Image ClockOutIm = new Image { HeightRequest = 40, WidthRequest = 40 };

                    ClockOutIm.Source = "clockout_enabled.png";
                    frameClockOut.GestureRecognizers.Add(tap_ClockOut);

                    Label lblClockOut = new Label { Text = AppResources.btn_CLOCKOUT, FontSize = 17, FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.Center };
                    stlClocreOut.Children.Add(ClockOutIm);
                    stlClocreOut.Children.Add(lblClockOut);

                    frameClockOut.Content = stlClocreOut;

                    rootLayout.Children.Add(frameClockOut);
                }
            }
            catch (Exception ex)
            {
                // Tracks the exception. Cards built before it stay on the page, and the overlay is
                // hidden after this block.
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message } ,{ "Exception Class ", "HomeCare_ClientList" }});
            }
            overlay.IsVisible = false;
        }

        /// <summary>
        /// Uses the button's background as its state. Pink means not absent: it opens the reason
        /// panel and hands the appointment id to the panel's save button. Any other color, which
        /// the loaders and the save handler set to light green for an absence, marks the client
        /// present at once. Mark_Client_As_Present is not awaited and handles its own errors.
        /// </summary>
        void BtnAttendance_Clicked(object sender, EventArgs e)
        {
            if (((Button)sender).BackgroundColor == Color.FromHex("#FFE7F4"))
            {
                absentReason.IsVisible = true;
                // The save handler reads the appointment id back from this ClassId, so the shared
                // panel saves for whichever card opened it last.
                Btn_Save_Cl_Presence.ClassId = ((Button)sender).ClassId;

                return;
            }
            Mark_Client_As_Present(((Button)sender).ClassId, (Button)sender);


        }
        /// <summary>
        /// Makes the reason buttons in one StackLayout act like radio buttons. A white button
        /// becomes the pink selection, and the other buttons turn white. Clicking the selected
        /// button again clears it. The selected button's text becomes absent_Reason, which the save
        /// handler sends or stores.
        /// </summary>
        void BtnAttendance_Option_Clicked(object sender, EventArgs e)
        {
            var selectone = (Button)sender;
            if (selectone.BackgroundColor == Color.White)
            {
                var stclRadNew = (StackLayout)selectone.Parent;
                selectone.BackgroundColor = Color.FromHex("FFE7F4");
                selectone.BorderColor = Color.Red;
                selectone.TextColor = Color.Red;
                var index = stclRadNew.Children.IndexOf(selectone);

                // Starts at 1, so the parent's first child is neither cast to Button nor
                // recolored.
                for (int i = 1; i < stclRadNew.Children.Count; i++)
                {
                    if (i != index)
                    {
                        ((Button)stclRadNew.Children[i]).BackgroundColor = Color.White;
                        ((Button)stclRadNew.Children[i]).BorderColor = Color.Black;
                        ((Button)stclRadNew.Children[i]).TextColor = Color.Black;
                    }
                }
                absent_Reason = selectone.Text;
            }
            else
            {
                selectone.BackgroundColor = Color.White;
                selectone.BorderColor = Color.Black;
                selectone.TextColor = Color.Black;
                // With no option selected, a later save sends or stores an empty reason.
                absent_Reason = "";
            }
        }
        /// <summary>
        /// Hides the reason panel without saving. It empties absent_Reason and returns every option
        /// in stackRadioNew, from index 1 on, to white. The card keeps its previous state.
        /// </summary>
        void BtnAttendance_Cancel_Clicked(object sender, EventArgs e)
        {

            absentReason.IsVisible = false;
            absent_Reason = "";
            for (int i = 1; i < stackRadioNew.Children.Count; i++)
            {
                ((Button)stackRadioNew.Children[i]).BackgroundColor = Color.White;
                ((Button)stackRadioNew.Children[i]).BorderColor = Color.Black;
                ((Button)stackRadioNew.Children[i]).TextColor = Color.Black;
            }


        }
        /// <summary>
        /// Records the shared panel's chosen reason as absent for the appointment whose id is in
        /// the save button's ClassId. It posts to the web service when online and writes a local
        /// attendance record when offline. An exception shows an error alert, and the overlay is then
        /// hidden.
        /// </summary>
        async void BtnAttendance_Save_Clicked(object sender, EventArgs e)
        {
            // The panel is hidden while saving. The "104", other-code and exception paths show it
            // again, and the save button's ClassId is unchanged, so a retry targets the same card.
            absentReason.IsVisible = false;
            overlay.IsVisible = true;
            try
            {
                if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                {
                    // The appointment id in the save button's ClassId selects the client, and no
                    // match makes str[0] throw into the catch. A match means IndexOf returns that
                    // entry's position, so index is never negative and equals the card's index in
                    // rootLayout.
                    var str = shiftDetails_List.Where(arg => arg.appointmentId.Equals(((Button)sender).ClassId)).ToList();
                    int index = 0;
                    index = shiftDetails_List.IndexOf(str[0]);
                    if (index >= 0)
                    {
                        using (var client = new HttpClient())
                        {
                            var mediaType = "application/json";
                            JObject Json = new JObject();
                            Json.Add("jwtToken", Settings.SessionId);
                            Json.Add("caregiverUUID", shiftDetails_List[index].caregiverUUID);
                            Json.Add("appointmentId", shiftDetails_List[index].appointmentId);
                            Json.Add("facilityShiftId", facShiftId);
                            Json.Add("careClientUUID",shiftDetails_List[index].uuid);
                            // An absence sends isAttend "no" with the chosen reason.
                            // Mark_Client_As_Present sends "yes" to the same service and sends no
                            // reason.
                            Json.Add("isAttend", "no");
                            Json.Add("reason", absent_Reason);
                            var response = await client.PostAsync(Constants.baseUrl + Constants.addFac_ClientsPresence,
                             new StringContent(Json.ToString(), Encoding.UTF8, mediaType));
                            response.EnsureSuccessStatusCode();
                            string result = await response.Content.ReadAsStringAsync();
                            Json_GeneralResponse jsonResponse = JsonConvert.DeserializeObject<Json_GeneralResponse>(result);
                            Analytics.Client.Track(Settings.EmployeUUID, "Response of WS "
                                , new Segment.Model.Properties { { "User Email", Settings.Email },
                        {"Response Message",jsonResponse.ResponseMessage },
                        { "Response Code", jsonResponse.ResponseCode },
                        { "Response", result } ,{ "Url",Constants.addFac_ClientsPresence}
                    });
                            // Only code "102" updates the card. Code "104" shows the error text
                            // under the message title, and any other code shows it under the error
                            // title. Both reopen the panel with the reason still selected.
                            if (jsonResponse.ResponseCode.Equals("102"))
                            {
                                absent_Reason = "";
                                // Removing the tap handler means the absent card no longer opens
                                // the task page; Mark_Client_As_Present gives it back.
                                rootLayout.Children[index].GestureRecognizers.Clear();
                                ((Frame)rootLayout.Children[index]).BackgroundColor = Color.FromHex("#FFE7F4");
                                // The card's content is the grid the loader built. Its last child
                                // is the attendance button, which exists because only cards with a
                                // button can open this panel.
                                var grid_temp = (Grid)((Frame)rootLayout.Children[index]).Content;
                                Button btnAtt = (Button)grid_temp.Children[grid_temp.Children.Count - 1];
                                // Light green turns the button into the mark-present action for
                                // BtnAttendance_Clicked. Its text stays the mark-absent resource.
                                btnAtt.Text = AppResources.btn_MarkAbsent;
                                btnAtt.BorderColor = Color.Green;
                                btnAtt.TextColor = Color.Green;
                                btnAtt.BackgroundColor = Color.LightGreen;
                                // After a successful save, every reason option from index 1 on
                                // goes back to white.
                                for (int i = 1; i < stackRadioNew.Children.Count; i++)
                                {
                                    ((Button)stackRadioNew.Children[i]).BackgroundColor = Color.White;
                                    ((Button)stackRadioNew.Children[i]).BorderColor = Color.Black;
                                    ((Button)stackRadioNew.Children[i]).TextColor = Color.Black;
                                }


                                await DisplayAlert(AppResources.alert_message, AppResources.alert_facilityclients_attendanceSuccess, AppResources.alert_ok);
                            }
                            else if (jsonResponse.ResponseCode.Equals("104"))
                            {
                                absentReason.IsVisible = true;
                                await DisplayAlert(AppResources.alert_message, AppResources.alert_facilityclients_attendanceError, AppResources.alert_ok);

                            }
                            else
                            {
                                absentReason.IsVisible = true;
                                await DisplayAlert(AppResources.alert_error, AppResources.alert_facilityclients_attendanceError, AppResources.alert_ok);
                            }

                        }


                    }
                }
                else
                {
                    // Offline, the absence is written locally and the card is updated with no
                    // response check. The offline loader reads this record back through
                    // Get_Fac_CL_Attendance the next time the page appears.
                    var str = shiftDetails_List.Where(arg => arg.appointmentId.Equals(((Button)sender).ClassId)).ToList();
                    int index = 0;

                    index = shiftDetails_List.IndexOf(str[0]);
                    if (index >= 0)
                    {
                        Fac_Client_Attendance_Table tab = new Fac_Client_Attendance_Table
                        {
                            CaregiverUUID = shiftDetails_List[index].caregiverUUID,
                            AppointmentId = shiftDetails_List[index].appointmentId,
                            CareClientUUID = shiftDetails_List[index].uuid,
                            FacilityShiftId = facShiftId,
                            IsAttend = "no",
                            Reason = absent_Reason
                        };
                        // If the local write throws, the card stays unchanged and the catch
                        // reopens the panel.
                        await dbOffline.Add_Fac_CL_Attendance(tab);
                        absent_Reason = "";
                        rootLayout.Children[index].GestureRecognizers.Clear();
                        ((Frame)rootLayout.Children[index]).BackgroundColor = Color.FromHex("#FFE7F4");
                        var grid_temp = (Grid)((Frame)rootLayout.Children[index]).Content;
                        Button btnAtt = (Button)grid_temp.Children[grid_temp.Children.Count - 1];
                        btnAtt.Text = AppResources.btn_MarkAbsent;
                        btnAtt.BorderColor = Color.Green;
                        btnAtt.TextColor = Color.Green;
                        btnAtt.BackgroundColor = Color.LightGreen;
                        for (int i = 1; i < stackRadioNew.Children.Count; i++)
                        {
                            ((Button)stackRadioNew.Children[i]).BackgroundColor = Color.White;
                            ((Button)stackRadioNew.Children[i]).BorderColor = Color.Black;
                            ((Button)stackRadioNew.Children[i]).TextColor = Color.Black;
                        }


                        await DisplayAlert(AppResources.alert_message, AppResources.alert_facilityclients_attendanceSuccess, AppResources.alert_ok);
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception lands here, including a failed lookup, a non-success HTTP status
                // or a failed local write. It is tracked, the panel is reopened and the error
                // alert is shown.
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message } ,{ "Exception Class ", "HomeCare_ClientList" }});
                absentReason.IsVisible = true;
                await DisplayAlert(AppResources.alert_error, AppResources.alert_facilityclients_attendanceError, AppResources.alert_ok);
            }


            // Runs after every path, so the overlay does not stay up once a save attempt ends.
            overlay.IsVisible = false;


        }
        /// <summary>
        /// Marks the client present and returns the card to the white, tappable state. The pink
        /// button then leads to the absent flow again. It posts online or stores a local record
        /// offline, and its exceptions show an error alert.
        /// </summary>
        async Task Mark_Client_As_Present(string aptId, Button btn)
        {
            // Hides the reason panel, which may be open for another card, and then covers the page
            // while saving.
            absentReason.IsVisible = false;
            overlay.IsVisible = true;
            try
            {
                if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                {
                    // Same lookup as the save handler: the appointment id gives the index shared
                    // by shiftDetails_List and the card in rootLayout.
                    var str = shiftDetails_List.Where(arg => arg.appointmentId.Equals(aptId)).ToList();
                    int index = 0;

                    index = shiftDetails_List.IndexOf(str[0]);
                    if (index >= 0)
                    {
                        using (var client = new HttpClient())
                        {
                            var mediaType = "application/json";
                            JObject Json = new JObject();
                            Json.Add("jwtToken", Settings.SessionId);
                            Json.Add("caregiverUUID", shiftDetails_List[index].caregiverUUID);
                            Json.Add("appointmentId", shiftDetails_List[index].appointmentId);
                            Json.Add("facilityShiftId", facShiftId);
                            Json.Add("careClientUUID",shiftDetails_List[index].uuid);
                            Json.Add("isAttend", "yes");
                            var response = await client.PostAsync(Constants.baseUrl + Constants.addFac_ClientsPresence,
                             new StringContent(Json.ToString(), Encoding.UTF8, mediaType));
                            response.EnsureSuccessStatusCode();
                            string result = await response.Content.ReadAsStringAsync();
                            Json_GeneralResponse jsonResponse = JsonConvert.DeserializeObject<Json_GeneralResponse>(result);
                            Analytics.Client.Track(Settings.EmployeUUID, "Response of WS "
                                , new Segment.Model.Properties { { "User Email", Settings.Email },
                        {"Response Message",jsonResponse.ResponseMessage },
                        { "Response Code", jsonResponse.ResponseCode },
                        { "Response", result } ,{ "Url",Constants.addFac_ClientsPresence}
                    });
                            // On "102" the card turns white again, so Tap_Tapped lets it navigate.
                            // The recognizers are cleared before tap is added, so the card ends
                            // with a single tap recognizer whether or not the absent save removed
                            // the old one. The button returns to pink, its not-absent state.
                            if (jsonResponse.ResponseCode.Equals("102"))
                            {
                                ((Frame)rootLayout.Children[index]).BackgroundColor = Color.White;
                                rootLayout.Children[index].GestureRecognizers.Clear();
                                rootLayout.Children[index].GestureRecognizers.Add(tap);
                                btn.Text = AppResources.btn_MarkAbsent;
                                btn.BorderColor = Color.Red;
                                btn.TextColor = Color.Red;
                                btn.BackgroundColor = Color.FromHex("#FFE7F4");
                                await DisplayAlert(AppResources.alert_message, AppResources.alert_facilityclients_attendanceSuccess, AppResources.alert_ok);
                            }
                            else if (jsonResponse.ResponseCode.Equals("104"))
                            {
                                // On "104" or any other code, the card is left unchanged, the
                                // reason panel is shown and an alert follows.
                                absentReason.IsVisible = true;
                                await DisplayAlert(AppResources.alert_message, AppResources.alert_facilityclients_attendanceError, AppResources.alert_ok);

                            }
                            else
                            {
                                absentReason.IsVisible = true;
                                await DisplayAlert(AppResources.alert_error, AppResources.alert_facilityclients_attendanceError, AppResources.alert_ok);
                            }
                        }


                    }
                }
                else
                {
                    // Offline, a presence record is stored locally and the card is updated the
                    // same way, with no response to check.
                    var str = shiftDetails_List.Where(arg => arg.appointmentId.Equals(aptId)).ToList();
                    int index = 0;

                    index = shiftDetails_List.IndexOf(str[0]);
                    if (index >= 0)
                    {
                        Fac_Client_Attendance_Table tab = new Fac_Client_Attendance_Table
                        {
                            CaregiverUUID = shiftDetails_List[index].caregiverUUID,
                            AppointmentId = shiftDetails_List[index].appointmentId,
                            CareClientUUID = shiftDetails_List[index].uuid,
                            FacilityShiftId = facShiftId,
                            IsAttend = "yes"
                        };
                        // If this write throws, the card update is skipped. The catch shows the
                        // error alert but leaves the reason panel hidden.
                        await dbOffline.Add_Fac_CL_Attendance(tab);
                        ((Frame)rootLayout.Children[index]).BackgroundColor = Color.White;
                        rootLayout.Children[index].GestureRecognizers.Clear();
                        rootLayout.Children[index].GestureRecognizers.Add(tap);
                        btn.Text = AppResources.btn_MarkAbsent;
                        btn.BorderColor = Color.Red;
                        btn.TextColor = Color.Red;
                        btn.BackgroundColor = Color.FromHex("#FFE7F4");
                        await DisplayAlert(AppResources.alert_message, AppResources.alert_facilityclients_attendanceSuccess, AppResources.alert_ok);
                    }

                }
            }
            catch (Exception ex)
            {
                // Tracked, then an error alert is shown; the overlay is hidden after this block.
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message } ,{ "Exception Class ", "HomeCare_ClientList" }});
                await DisplayAlert(AppResources.alert_error, AppResources.alert_facilityclients_attendanceError, AppResources.alert_ok);
            }
            overlay.IsVisible = false;
        }

        /// <summary>
        /// Opens the comments page used for clocking out. It passes on the facility shift id and
        /// the indexValue this page was created with.
        /// </summary>
        void Tap_ClockOut(object sender, EventArgs e)
        {
            try
            {
                Navigation.PushAsync(new OtherComments(facShiftId, indexValue));
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message } ,{ "Exception Class ", "HomeCare_ClientList" }, { "Line No","1115"}});
            }
        }
    }
}
