/*
 * Shows and records one shift's vital signs: weight, blood pressure, glucose, respirations, pulse
 * and temperature. The shift is chosen by an index into Shift_Summaries.shiftDetails_List. The
 * constructor builds the client header and a single "Client Refused" checkbox, then starts
 * GetDoneData, which fills the six value labels from the getShiftVitals web service when the
 * device reports internet access, or from the local database otherwise. Each record button opens
 * one shared overlay and writes a title into addTitle, and OnOKButtonClicked uses that title to
 * decide which vital to save: it posts to addShiftVitals online or adds a row to the matching
 * local table offline, then updates that vital's label. Refusal state is shared through strRefused
 * and the checkbox image, set by CheckBoxclicked_Tapped and cleared after OK or Cancel.
 */
using CareWorker.Data;
using CareWorker.LocalDB;
using CareWorker.LocalDB.Tables;
using CareWorker.Models.OtherModels;
using CareWorker.Resources;
using CareWorker.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Segment;
using Segment.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CareWorker.Views.Home.Views_Shifts.ShiftOptions.Shift_Details
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Vitals_Wellness : ContentPage
    {
        /// <summary>
        /// Position of this shift in Shift_Summaries.shiftDetails_List. Every lookup of appointment
        /// id, times, client name and picture goes through it, so it must be a valid index into
        /// that list for as long as the page is alive.
        /// </summary>
        int indexValue;
        /// <summary>
        /// Helper that builds the header labels and the checkbox group used on this page.
        /// </summary>
        AddElements addElements = new AddElements();
        /// <summary>
        /// A single recognizer passed to createCheckboxGroup. Its Tapped event is wired to
        /// CheckBoxclicked_Tapped in the constructor, before the group is built.
        /// </summary>
        TapGestureRecognizer checkBoxclicked = new TapGestureRecognizer();
        /// <summary>
        /// Label text of the checked refusal option, or "" when it is unchecked. OnOKButtonClicked
        /// saves this text instead of a number only when the first entry is empty, so typed text
        /// always takes precedence over a refusal.
        /// </summary>
        string strRefused = "";
        /// <summary>
        /// Kept reference to the refusal row's checkbox image, so that OK and Cancel can reset it
        /// to unchecked without searching the layout again.
        /// </summary>
        Image checkUncheck = new Image();
        /// <summary>
        /// Local database manager, set in the full constructor. It is used only by the offline
        /// branches of OnOKButtonClicked and GetDoneData.
        /// </summary>
        DBConnection dbOffline;

        /// <summary>
        /// Builds only the XAML. indexValue stays 0, no header is made and no vitals are loaded.
        /// </summary>
        public Vitals_Wellness()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Builds the page for the shift at indexValue. It wires the refusal checkbox, lays out the
        /// client header, starts loading saved vitals and sets the toolbar badge. Any exception in
        /// these steps is reported to analytics, and every step after the failing one is skipped.
        /// </summary>
        public Vitals_Wellness(int indexValue)
        {
            InitializeComponent();
            this.indexValue = indexValue;

            try
            {
               
                // Logs a screen view for the current employee in Segment, tagged as coming from
                // the caregiver app.
                Segment.Analytics.Client.Screen(CareWorker.Utils.Settings.EmployeUUID, "Vitals Screen", new Dict { { "type", "Caregiver App" } });
                dbOffline = DBConnection.DefaultManager;
                Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, "Back");
                // The handler is attached before the recognizer is handed to createCheckboxGroup,
                // so taps on the new row reach CheckBoxclicked_Tapped from the start.
                checkBoxclicked.Tapped += CheckBoxclicked_Tapped;
                List<String> refusedList = new List<string>();

                refusedList.Clear();
                // This exact text becomes strRefused when checked. GetDoneData compares stored
                // values with the same string "Client Refused" so that a refusal is shown without
                // a unit.
                refusedList.Add("Client Refused");

                // The third argument is the same tag that CheckBoxclicked_Tapped compares with the
                // tapped row's parent ClassId. Only a parent with ClassId "refused" changes the
                // refusal state.
                StackLayout oneColumn = addElements.createCheckboxGroup(refusedList, checkBoxclicked, "refused");
                // These casts assume the group's first child is a row layout and that the row's
                // first child is the checkbox image. CheckBoxclicked_Tapped relies on the same
                // layout, with the image at Children[0] and the label at Children[1].
                StackLayout checkLay = (StackLayout)oneColumn.Children[0];
                checkUncheck = (Image)checkLay.Children[0];
                stackRefused.Children.Add(oneColumn);

                // Two columns in a 2:1 ratio and one row. The picture is placed in column 0, the
                // wider two-thirds, and the text stack in column 1.
                clientDetails.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                clientDetails.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                clientDetails.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                // Facility shifts hide the clock-out area. ClockoutClicked branches on the same
                // static flag to choose which OtherComments constructor to use.
                if (Options_Screen.isFacilityShift)
                {
                    stackClockOut.IsVisible = false;
                }

                // Both times are parsed from strings and printed in 12-hour form. For example,
                // start "2020-01-01T09:30:00" and end "2020-01-01T17:00:00" give "From 09:30 AM To
                // 05:00 PM". An unparseable time throws here, and the outer catch then skips the
                // rest of the setup, including GetDoneData.
                var timeRange = addElements.addLabelsShifts("From " + DateTime.Parse(Shift_Summaries.shiftDetails_List[indexValue].startTime).ToString("hh:mm tt") + " To " + DateTime.Parse(Shift_Summaries.shiftDetails_List[indexValue].endTime).ToString("hh:mm tt"));
                timeRange.TextColor = Color.Black;
                timeRange.FontSize = 15;

                var clientName = addElements.addLabelsShifts(Shift_Summaries.shiftDetails_List[indexValue].careClientName);
                clientName.FontAttributes = FontAttributes.Bold;
                clientName.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                clientName.FontSize = 20;


                String imgLink = "";

                // A blank or whitespace-only URL falls back to the bundled placeholder file name.
                if (!string.IsNullOrWhiteSpace(Shift_Summaries.shiftDetails_List[indexValue].imgUrl))
                {
                    imgLink = Shift_Summaries.shiftDetails_List[indexValue].imgUrl;
                }
                else
                {
                    imgLink = "sample_User.png";
                }
                ImageSource imageUrl = "sample_User.png";
                // When imgLink is the bundled file name, new Uri throws for that relative string,
                // and the catch supplies the same bundled image. A valid absolute URL is loaded
                // from the network.
                try
                {
                    imageUrl = ImageSource.FromUri(new Uri(imgLink));
                }
                catch (Exception)
                {
                    imageUrl = "sample_User.png";
                }

                StackLayout labelStackcareCenter = new StackLayout();

                // A 90×90 frame with corner radius 45, half its side, plus IsClippedToBounds gives
                // a round profile picture.
                var profilePicFrame = new Frame
                {
                    HeightRequest = 90,
                    WidthRequest = 90,
                    CornerRadius = 45,
                    HorizontalOptions = LayoutOptions.Center,
                    Padding = 0,
                    IsClippedToBounds = true,
                    Content = new Image
                    {
                        Source = imageUrl,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                    }
                };

                StackLayout hrTime = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                };

                // Name, time range and the empty horizontal hrTime stack are placed vertically in
                // the right-hand column.
                labelStackcareCenter = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Children =
                    {
                        clientName,
                        timeRange,
                        hrTime,

                    }
                };

                // Grid.Children.Add(view, left, top) puts the text in column 1 and the picture in
                // column 0, both in row 0.
                clientDetails.Children.Add(labelStackcareCenter, 1, 0);

                clientDetails.Children.Add(profilePicFrame, 0, 0);
                clientDetails.IsVisible = true;
                // Once the header is built, the background image is hidden and the client grid is
                // shown in its place.
                bg_Image.IsVisible = false;

                // GetDoneData is async void and is not awaited. The constructor finishes first,
                // and the labels fill in later when the request or database read completes. Its
                // own catch handles its errors, so they never reach this try.
                GetDoneData();

                // The badge goes on the second toolbar item and shows the stored badge count as
                // text, with the two colours passed through to the platform badge service.
                if (ToolbarItems.Count > 0)
                {
                    DependencyService.Get<CareWorker.Interfaces.IToolbarItemBadgeService>().SetBadge(this, ToolbarItems[1], CareWorker.Utils.Settings.badgeCount.ToString() ?? "", Color.Red, Color.White);
                }
            }

            catch (Exception ex)
            {
                // Reports the stack trace, message and class name under a generic "Exception"
                // event. The page stays open with whatever had been built before the failure.
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Dict
                {
                        { "Exception ", ex.StackTrace },
                        { "Exception Message ", ex.Message },
                        { "Exception Class ", "Vitals_Wellness" }
                });
            }
        }

        /// <summary>
        /// Replaces the application's whole main page with a fresh HomePage inside a new navigation
        /// page. This discards the current navigation stack, so Back cannot return here.
        /// </summary>
        void OnClick(object sender, EventArgs e)
        {
            try
            {
                // The new navigation bar gets a dark grey background from the hex value and white
                // text.
                Application.Current.MainPage = new NavigationPage(new HomePage()) { BarBackgroundColor = Color.FromHex("#393f4d"), BarTextColor = Color.White };
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Dict
                {
                        { "Exception ", ex.StackTrace },
                        { "Exception Message ", ex.Message },
                        { "Exception Class ", "Vitals_Wellness" }
                });
            }
        }


        /// <summary>
        /// Opens the shared overlay for weight: it clears both entries, hides the second one and
        /// sets the "lb" placeholder. OnOKButtonClicked matches the title against the literal "Add
        /// Weight", so lbl_AddWeight must resolve to exactly that text; otherwise no save branch
        /// runs. This handler reports an exception and then rethrows it.
        /// </summary>
        void OnClickRecord1(object sender, EventArgs args)
        {
            try
            {
                EnteredRecord.Text = "";
                overlay.IsVisible = true;
                addTitle.Text = AppResources.lbl_AddWeight;
                EnteredRecord2.Text = "";
                EnteredRecord.Placeholder = "lb";
                // Single-value vitals use only EnteredRecord, so the second entry is hidden. The
                // blood pressure opener shows it again.
                EnteredRecord2.IsVisible = false;
            }
            catch (Exception ex) { Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Dict { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Vitals_Wellness" } }); throw ex; }
        }
        /// <summary>
        /// Pushes a new HomeWellness page for the same shift index onto the stack rather than
        /// popping this page.
        /// </summary>
        void OnCancel(object sender, EventArgs e)
        {
            try
            {
                Navigation.PushAsync(new HomeWellness(indexValue));
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Dict
                {
                        { "Exception ", ex.StackTrace },
                        { "Exception Message ", ex.Message },
                        { "Exception Class ", "Vitals_Wellness" }
                });
            }
        }
        /// <summary>
        /// Pushes the notification form on top of this page.
        /// </summary>
        void OnNotificationCLick(object sender, EventArgs e)
        {
            try
            {
                Navigation.PushAsync(new Notification_Form());
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Dict
                {
                        { "Exception ", ex.StackTrace },
                        { "Exception Message ", ex.Message },
                        { "Exception Class ", "Vitals_Wellness" }
                });
            }
        }

        /// <summary>
        /// Blood pressure is the only vital that uses both entries: systolic goes in the first and
        /// diastolic in the second. OnOKButtonClicked saves a reading only when both are non-empty.
        /// The title must equal "Add BP" for the save to be recognised.
        /// </summary>
        void OnClickRecord2(object sender, EventArgs args)
        {
            try
            {
                EnteredRecord2.Text = "";
                EnteredRecord.Text = "";
                addTitle.Text = AppResources.lbl_AddBP;
                overlay.IsVisible = true;

                EnteredRecord.Placeholder = "sys";
                EnteredRecord2.Placeholder = "dia";
                EnteredRecord2.IsVisible = true;
            }
            catch (Exception ex) { Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Dict { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Vitals_Wellness" } }); throw ex; }

        }
        /// <summary>
        /// Opens the overlay for glucose in mg/dl. The title must equal "Add Glucose" for
        /// OnOKButtonClicked to save it.
        /// </summary>
        void OnClickRecord3(object sender, EventArgs args)
        {
            try
            {
                EnteredRecord2.Text = "";
                EnteredRecord.Text = "";
                addTitle.Text = AppResources.lbl_AddGlucose;
                overlay.IsVisible = true;
                EnteredRecord2.IsVisible = false;
                EnteredRecord.Placeholder = "mg/dl";
            }
            catch (Exception ex) { Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Dict { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Vitals_Wellness" } }); throw ex; }
        }
        /// <summary>
        /// Opens the overlay for respiration with the "bmp" placeholder. The title must equal "Add
        /// Respiration".
        /// </summary>
        void OnClickRecord4(object sender, EventArgs args)
        {
            try
            {
                addTitle.Text = AppResources.lbl_AddRespiration;
                overlay.IsVisible = true;
                EnteredRecord2.Text = "";
                EnteredRecord.Text = "";
                EnteredRecord2.IsVisible = false;
                EnteredRecord.Placeholder = "bmp";
            }
            catch (Exception ex) { Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Dict { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Vitals_Wellness" } }); throw ex; }
        }
        /// <summary>
        /// Opens the overlay for pulse with the "bmp" placeholder. The title must equal "Add
        /// Pulse".
        /// </summary>
        void OnClickRecord5(object sender, EventArgs args)
        {
            try
            {
                addTitle.Text = AppResources.lbl_AddPulse;
                overlay.IsVisible = true;
                EnteredRecord2.Text = "";
                EnteredRecord.Text = "";
                EnteredRecord2.IsVisible = false;
                EnteredRecord.Placeholder = "bmp";
            }
            catch (Exception ex) { Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Dict { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Vitals_Wellness" } }); throw ex; }
        }
        /// <summary>
        /// Opens the overlay for temperature in F. The title must equal "Add Temperature".
        /// </summary>
        void OnClickRecord6(object sender, EventArgs args)
        {
            try
            {
                addTitle.Text = AppResources.lbl_AddTemperature;
                overlay.IsVisible = true;
                EnteredRecord2.Text = "";
                EnteredRecord.Text = "";
                EnteredRecord2.IsVisible = false;
                EnteredRecord.Placeholder = "F";
            }
            catch (Exception ex) { Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Dict { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Vitals_Wellness" } }); throw ex; }
        }

        /// <summary>
        /// Saves the single vital selected by the overlay title. Online, it posts one JSON object
        /// and updates the label only on a success code. Offline, it adds one row to that vital's
        /// local table and updates the label right away. After either path completes, the checkbox,
        /// strRefused and both entries are reset. An exception skips that reset and leaves the
        /// overlay open.
        /// </summary>
        public async void OnOKButtonClicked(object sender, EventArgs args)
        {
            try
            {
                // Only the full Internet state counts as online. Constrained, local-only or absent
                // access all take the offline branch.
                if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                {
                    // A new HttpClient is created for this one save and disposed when the block
                    // ends.
                    using (var clientversion = new HttpClient())
                    {
                        var contentType = "application/json";


                        var jo = new JObject();


                        // The label and its text are held back until the server answers with the
                        // success code. A failed or rejected save therefore never changes the
                        // screen online.
                        Label savedLabel = null;
                        string savedText = null;

                        // Example: entering "150" for weight builds
                        // {"weight":"150","actionType":"weight","appointmentId":…,"jwtToken":…}
                        // and, on success, sets the label to "150 lb".
                        if (addTitle.Text.Equals("Add Weight"))
                        {
                            // Only the empty string counts as "no value", so whitespace-only text
                            // is sent as a reading. When the entry is empty and the refusal is not
                            // checked, nothing is added here and savedLabel stays null.
                            if (!EnteredRecord.Text.Equals(""))
                            {
                                jo.Add("weight", EnteredRecord.Text);
                                jo.Add("actionType", "weight");
                                savedLabel = weightLBL; savedText = EnteredRecord.Text + " lb";
                            }
                            else if (!string.IsNullOrWhiteSpace(strRefused))
                            {
                                // A refusal is sent in the same field as a reading, so the server
                                // stores the text "Client Refused" instead of a number.
                                jo.Add("weight", strRefused);
                                jo.Add("actionType", "weight");
                                savedLabel = weightLBL; savedText = strRefused;
                            }
                        }
                        else if (addTitle.Text.Equals("Add BP"))
                        {

                            // Both entries must be non-empty. With only one filled and no refusal,
                            // the post still goes out without any blood pressure fields.
                            if (!EnteredRecord.Text.Equals("") && !EnteredRecord2.Text.Equals(""))
                            {
                                jo.Add("highBloodPressure", EnteredRecord.Text);
                                jo.Add("actionType", "bloodpressure");
                                jo.Add("lowBloodPressure", EnteredRecord2.Text);
                                savedLabel = bloodLBL; savedText = EnteredRecord.Text + "/" + EnteredRecord2.Text + " mmHg";
                            }
                            else if (!string.IsNullOrWhiteSpace(strRefused))
                            {
                                // Online, a refused blood pressure puts the refusal text in the
                                // high value and an empty string in the low value. The offline
                                // path stores the refusal text in both columns.
                                jo.Add("highBloodPressure", strRefused);
                                jo.Add("actionType", "bloodpressure");
                                jo.Add("lowBloodPressure", "");
                                savedLabel = bloodLBL; savedText = strRefused;
                            }


                        }
                        else if (addTitle.Text.Equals("Add Glucose"))
                        {
                            if (!EnteredRecord.Text.Equals(""))
                            {
                                jo.Add("bloodGlucose", EnteredRecord.Text);
                                jo.Add("actionType", "bloodglucose");
                                savedLabel = glucoseLBL; savedText = EnteredRecord.Text + " mg/dl";
                            }
                            else if (!string.IsNullOrWhiteSpace(strRefused))
                            {
                                jo.Add("bloodGlucose", strRefused);
                                jo.Add("actionType", "bloodglucose");
                                savedLabel = glucoseLBL; savedText = strRefused;
                            }
                        }
                        else if (addTitle.Text.Equals("Add Respiration"))
                        {
                            if (!EnteredRecord.Text.Equals(""))
                            {
                                jo.Add("respirations", EnteredRecord.Text);
                                jo.Add("actionType", "respirations");
                                savedLabel = respirationLBL; savedText = EnteredRecord.Text + " bmp";
                            }
                            else if (!string.IsNullOrWhiteSpace(strRefused))
                            {
                                jo.Add("respirations", strRefused);
                                jo.Add("actionType", "respirations");
                                savedLabel = respirationLBL; savedText = strRefused;
                            }

                        }
                        else if (addTitle.Text.Equals("Add Pulse"))
                        {
                            if (!EnteredRecord.Text.Equals(""))
                            {
                                jo.Add("pulse", EnteredRecord.Text);
                                jo.Add("actionType", "pulse");
                                savedLabel = pulseLBL; savedText = EnteredRecord.Text + " bmp";
                            }
                            else if (!string.IsNullOrWhiteSpace(strRefused))
                            {
                                jo.Add("pulse", strRefused);
                                jo.Add("actionType", "pulse");
                                savedLabel = pulseLBL; savedText = strRefused;
                            }
                        }
                        else if (addTitle.Text.Equals("Add Temperature"))
                        {
                            if (!EnteredRecord.Text.Equals(""))
                            {
                                jo.Add("temperature", EnteredRecord.Text);
                                jo.Add("actionType", "temperature");
                                savedLabel = temperatureLBL; savedText = EnteredRecord.Text + " f";
                            }
                            else if (!string.IsNullOrWhiteSpace(strRefused))
                            {
                                jo.Add("temperature", strRefused);
                                jo.Add("actionType", "temperature");
                                savedLabel = temperatureLBL; savedText = strRefused;
                            }
                        }



                        // Every save carries the appointment id and the session id, even when no
                        // vital field was added above.
                        jo.Add("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                        jo.Add("jwtToken", CareWorker.Utils.Settings.SessionId);

                        // POSTs the JSON as UTF-8 to baseUrl plus the addShiftVitals path.
                        var response = await clientversion.PostAsync(Constants.baseUrl + Constants.addShiftVitals, new StringContent(jo.ToString(), Encoding.UTF8, contentType));
                        // A non-success HTTP status throws here. The outer catch then reports it,
                        // the overlay stays open and the refusal state is not reset.
                        response.EnsureSuccessStatusCode();

                        var input = await response.Content.ReadAsStringAsync();
                        // The response is read into the same JsonResponse shape that GetDoneData
                        // uses, but only the code and message are used here.
                        var res1 = JsonConvert.DeserializeObject<JsonResponse>(input);
                        var responsecode = res1.ResponseCode;
                        // Only response code "102" is treated as success. Any other code leaves
                        // the label unchanged and shows no alert, yet the overlay still closes
                        // below.
                        if (res1.ResponseCode.Equals("102"))
                        {
                            if (savedLabel != null) savedLabel.Text = savedText;
                            await DisplayAlert(AppResources.alert_message, AppResources.alert_vitalswellness_saveSuccess, AppResources.alert_ok);
                            // Logs a "Data Saved" event with the user's email and the server's
                            // message and code.
                            Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Data Saved", new Dict
                            {
                                { "User Email", CareWorker.Utils.Settings.Email },
                                { "Response Message", res1.ResponseMessage },
                                { "Response Code", res1.ResponseCode },
                            });
                        }
                    }
                    // Runs after any completed request, successful or not, as long as nothing
                    // threw.
                    overlay.IsVisible = false;
                }
                else
                {
                    // Offline saves write one row per vital into that vital's local table. The row
                    // uses the same actionType string as the online request, together with the
                    // appointment id and session id. The label and success alert are applied
                    // immediately because no server confirmation is awaited.
                    if (addTitle.Text.Equals("Add Weight"))
                    {
                        if (!EnteredRecord.Text.Equals(""))
                        {
                            // Example: weight "150" offline stores Weight "150", ActionType
                            // "weight" and shows "150 lb".
                            VitalsWeight_Table vitalsWeight_Table = new VitalsWeight_Table
                            {
                                AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId,
                                JwtToken = CareWorker.Utils.Settings.SessionId,
                                ActionType = "weight",
                                Weight = EnteredRecord.Text.ToString()
                            };
                            dbOffline.AddVitalsWeight(vitalsWeight_Table);
                            weightLBL.Text = EnteredRecord.Text + " lb";
                            await DisplayAlert(AppResources.alert_message, AppResources.alert_vitalswellness_saveSuccess, AppResources.alert_ok);
                            // Offline, the overlay closes only inside a branch that saved
                            // something. With an empty entry and no refusal it stays open, unlike
                            // the online path.
                            overlay.IsVisible = false;
                        }
                        else if (!string.IsNullOrWhiteSpace(strRefused))
                        {
                            VitalsWeight_Table vitalsWeight_Table = new VitalsWeight_Table
                            {
                                AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId,
                                JwtToken = CareWorker.Utils.Settings.SessionId,
                                ActionType = "weight",
                                Weight = strRefused
                            };
                            dbOffline.AddVitalsWeight(vitalsWeight_Table);
                            weightLBL.Text = strRefused;
                            await DisplayAlert(AppResources.alert_message, AppResources.alert_vitalswellness_saveSuccess, AppResources.alert_ok);
                            overlay.IsVisible = false;
                        }
                    }
                    else if (addTitle.Text.Equals("Add BP"))
                    {
                        // Both entries are required, as in the online path. High is taken from the
                        // first entry and low from the second.
                        if (!EnteredRecord.Text.Equals("") && !EnteredRecord2.Text.Equals(""))
                        {
                            VitalsBP_Table vitalsBP_Table = new VitalsBP_Table
                            {
                                AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId,
                                JwtToken = CareWorker.Utils.Settings.SessionId,
                                ActionType = "bloodpressure",
                                LowBloodPressure = EnteredRecord2.Text.ToString(),
                                HighBloodPressure = EnteredRecord.Text.ToString()
                            };
                            dbOffline.AddVitalsBP(vitalsBP_Table);
                            bloodLBL.Text = EnteredRecord.Text + "/" + EnteredRecord2.Text + " mmHg";
                            await DisplayAlert(AppResources.alert_message, AppResources.alert_vitalswellness_saveSuccess, AppResources.alert_ok);
                            overlay.IsVisible = false;
                        }
                        else if (!string.IsNullOrWhiteSpace(strRefused))
                        {
                            // Offline, a refusal fills both the high and low columns, which lets
                            // GetDoneData's offline null check pass and show the refusal text.
                            VitalsBP_Table vitalsBP_Table = new VitalsBP_Table
                            {
                                AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId,
                                JwtToken = CareWorker.Utils.Settings.SessionId,
                                ActionType = "bloodpressure",
                                LowBloodPressure = strRefused,
                                HighBloodPressure = strRefused
                            };
                            dbOffline.AddVitalsBP(vitalsBP_Table);
                            bloodLBL.Text = strRefused;
                            await DisplayAlert(AppResources.alert_message, AppResources.alert_vitalswellness_saveSuccess, AppResources.alert_ok);
                            overlay.IsVisible = false;
                        }

                    }
                    else if (addTitle.Text.Equals("Add Glucose"))
                    {
                        if (!EnteredRecord.Text.Equals(""))
                        {
                            BloodGlucose_Table bloodGlucose_Table = new BloodGlucose_Table
                            {
                                AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId,
                                JwtToken = CareWorker.Utils.Settings.SessionId,
                                ActionType = "bloodglucose",
                                BloodGlucose = EnteredRecord.Text.ToString()
                            };
                            dbOffline.AddVitalsGlucose(bloodGlucose_Table);
                            glucoseLBL.Text = EnteredRecord.Text + " mg/dl";
                            await DisplayAlert(AppResources.alert_message, AppResources.alert_vitalswellness_saveSuccess, AppResources.alert_ok);
                            overlay.IsVisible = false;
                        }
                        else if (!string.IsNullOrWhiteSpace(strRefused))
                        {
                            BloodGlucose_Table bloodGlucose_Table = new BloodGlucose_Table
                            {
                                AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId,
                                JwtToken = CareWorker.Utils.Settings.SessionId,
                                ActionType = "bloodglucose",
                                BloodGlucose = strRefused
                            };
                            dbOffline.AddVitalsGlucose(bloodGlucose_Table);
                            glucoseLBL.Text = strRefused;
                            await DisplayAlert(AppResources.alert_message, AppResources.alert_vitalswellness_saveSuccess, AppResources.alert_ok);
                            overlay.IsVisible = false;
                        }

                    }
                    else if (addTitle.Text.Equals("Add Respiration"))
                    {
                        if (!EnteredRecord.Text.Equals(""))
                        {
                            Respiration_Table respiration_Table = new Respiration_Table
                            {
                                AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId,
                                JwtToken = CareWorker.Utils.Settings.SessionId,
                                ActionType = "respirations",
                                Respirations = EnteredRecord.Text.ToString()
                            };
                            dbOffline.AddVitalsRespiration(respiration_Table);
                            respirationLBL.Text = EnteredRecord.Text + " bmp";
                            await DisplayAlert(AppResources.alert_message, AppResources.alert_vitalswellness_saveSuccess, AppResources.alert_ok);
                            overlay.IsVisible = false;
                        }
                        else if (!string.IsNullOrWhiteSpace(strRefused))
                        {
                            Respiration_Table respiration_Table = new Respiration_Table
                            {
                                AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId,
                                JwtToken = CareWorker.Utils.Settings.SessionId,
                                ActionType = "respirations",
                                Respirations = strRefused
                            };
                            dbOffline.AddVitalsRespiration(respiration_Table);
                            respirationLBL.Text = strRefused;
                            await DisplayAlert(AppResources.alert_message, AppResources.alert_vitalswellness_saveSuccess, AppResources.alert_ok);
                            overlay.IsVisible = false;
                        }


                    }
                    else if (addTitle.Text.Equals("Add Pulse"))
                    {
                        if (!EnteredRecord.Text.Equals(""))
                        {
                            // Pulse rows are stored in Vitals_Table rather than in a table named
                            // after pulse.
                            Vitals_Table pulse_Table = new Vitals_Table
                            {
                                AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId,
                                JwtToken = CareWorker.Utils.Settings.SessionId,
                                ActionType = "pulse",
                                Pulse = EnteredRecord.Text.ToString()
                            };
                            dbOffline.AddVitalsPulse(pulse_Table);
                            pulseLBL.Text = EnteredRecord.Text + " bmp";
                            await DisplayAlert(AppResources.alert_message, AppResources.alert_vitalswellness_saveSuccess, AppResources.alert_ok);
                            overlay.IsVisible = false;
                        }
                        else if (!string.IsNullOrWhiteSpace(strRefused))
                        {
                            Vitals_Table pulse_Table = new Vitals_Table
                            {
                                AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId,
                                JwtToken = CareWorker.Utils.Settings.SessionId,
                                ActionType = "pulse",
                                Pulse = strRefused
                            };
                            dbOffline.AddVitalsPulse(pulse_Table);
                            pulseLBL.Text = strRefused;
                            await DisplayAlert(AppResources.alert_message, AppResources.alert_vitalswellness_saveSuccess, AppResources.alert_ok);
                            overlay.IsVisible = false;
                        }
                    }
                    else if (addTitle.Text.Equals("Add Temperature"))
                    {
                        if (!EnteredRecord.Text.Equals(""))
                        {
                            // Temperature is stored as entered, with no unit conversion. The label
                            // appends " f".
                            Temperature_Table temperature_Table = new Temperature_Table
                            {
                                AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId,
                                JwtToken = CareWorker.Utils.Settings.SessionId,
                                ActionType = "temperature",
                                Temperature = EnteredRecord.Text.ToString()
                            };
                            dbOffline.AddVitalsTemp(temperature_Table);
                            temperatureLBL.Text = EnteredRecord.Text + " f";
                            await DisplayAlert(AppResources.alert_message, AppResources.alert_vitalswellness_saveSuccess, AppResources.alert_ok);
                            overlay.IsVisible = false;
                        }
                        else if (!string.IsNullOrWhiteSpace(strRefused))
                        {
                            Temperature_Table temperature_Table = new Temperature_Table
                            {
                                AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId,
                                JwtToken = CareWorker.Utils.Settings.SessionId,
                                ActionType = "temperature",
                                Temperature = strRefused
                            };
                            dbOffline.AddVitalsTemp(temperature_Table);
                            temperatureLBL.Text = strRefused;
                            await DisplayAlert(AppResources.alert_message, AppResources.alert_vitalswellness_saveSuccess, AppResources.alert_ok);
                            overlay.IsVisible = false;
                        }
                    }
                }


                // This reset runs after both online and offline paths, including when nothing was
                // saved. It unchecks the box by setting the file name that CheckBoxclicked_Tapped
                // tests for.
                checkUncheck.Source = "check_box_Unchecked.png";
                strRefused = "";
                // Re-enables both entries, which a checked refusal had disabled.
                EnteredRecord.IsEnabled = true;
                EnteredRecord2.IsEnabled = true;
            }
            catch (Exception ex)
            {
                // Save failures are logged under their own event name with the user's email,
                // message and stack trace. No alert is shown to the user.
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception in Saving Vitals", new Dict
                {
                        { "User Email", CareWorker.Utils.Settings.Email },
                        { "Exception Message", ex.Message },
                        { "Exception", ex.StackTrace }

                });
            }
        }

        /// <summary>
        /// Closes the overlay and clears the refusal state without saving. The entry text is left
        /// as is, but each record opener clears it on the next open.
        /// </summary>
        void OnCancelButtonClicked(object sender, EventArgs args)
        {
            try { overlay.IsVisible = false; checkUncheck.Source = "check_box_Unchecked.png"; strRefused = ""; EnteredRecord.IsEnabled = true; EnteredRecord2.IsEnabled = true; }
            catch (Exception ex) { Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Dict { { "User Email", CareWorker.Utils.Settings.Email }, { "Exception Message", ex.Message }, { "Exception", ex.StackTrace } }); }
        }

        /// <summary>
        /// Opens the comments step. Facility shifts also pass the facility shift id, and other
        /// shifts pass only the index.
        /// </summary>
        void ClockoutClicked(object sender, EventArgs eventArgs)
        {
            try
            {

                if (Options_Screen.isFacilityShift)
                {
                    Navigation.PushAsync(new OtherComments(Options_Screen.fac_shiftId, indexValue));

                }
                else
                {
                    Navigation.PushAsync(new OtherComments(indexValue));
                }


            }
            catch (Exception ex)
            {
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Dict
                {
                        { "Exception ", ex.StackTrace },
                        { "Exception Message ", ex.Message },
                        { "Exception Class ", "Vitals_Wellness" }
                });
            }
        }
        /// <summary>
        /// Loads previously saved vitals into the six labels. It reads the server when the device
        /// has internet access and the local tables otherwise. Each label shows the saved value
        /// plus a unit, the refusal text alone, or a default when nothing is stored.
        /// </summary>
        public async void GetDoneData()
        {
            try
            {

                var currentState = Connectivity.NetworkAccess;
                // Uses the same Internet-only test as OnOKButtonClicked, so a save and a later
                // load in the same state use the same source.
                if (currentState.Equals(NetworkAccess.Internet))
                {
                    using (var clientversion = new HttpClient())
                    {
                        var contentType = "application/json";

                        var jo = new JObject();
                        // The request body holds only the appointment id and the session id.
                        jo.Add("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                        jo.Add("jwtToken", CareWorker.Utils.Settings.SessionId);

                        // POSTs to baseUrl plus the getShiftVitals path. A non-success status
                        // throws and is reported by the catch at the end, leaving the labels as
                        // the XAML defines them.
                        var response = await clientversion.PostAsync(Constants.baseUrl + Constants.getShiftVitals, new StringContent(jo.ToString(), Encoding.UTF8, contentType));
                        response.EnsureSuccessStatusCode();

                        var input = await response.Content.ReadAsStringAsync();
                        var res1 = JsonConvert.DeserializeObject<JsonResponse>(input);
                        var responsecode = res1.ResponseCode;
                        // Labels change only on code "102". Only dataList[0] is read, so an empty
                        // or missing list throws into the catch and no label is updated.
                        if (res1.ResponseCode.Equals("102"))
                        {
                            // The pattern repeated for each vital: null shows the resource
                            // default, "Client Refused" is shown as is, and anything else gets its
                            // unit. For example, weight "150" becomes "150 lb".
                            if (res1.dataList[0].weight != null)
                            {
                                if (res1.dataList[0].weight.Equals("Client Refused"))
                                {
                                    weightLBL.Text = res1.dataList[0].weight;
                                }
                                else
                                {
                                    weightLBL.Text = res1.dataList[0].weight + " lb";
                                }
                            }
                            else
                            {
                                weightLBL.Text = AppResources.lbl_LB;
                            }
                            // When the high value is present, the label becomes "high/low mmHg",
                            // e.g. "120" and "80" give "120/80 mmHg". A refusal stored in the high
                            // value is shown alone.
                            if (res1.dataList[0].highBloodPressure != null && res1.dataList[0].highBloodPressure != null)
                            {
                                if (res1.dataList[0].highBloodPressure.Equals("Client Refused"))
                                {
                                    bloodLBL.Text = res1.dataList[0].highBloodPressure;
                                }
                                else
                                {
                                    bloodLBL.Text = res1.dataList[0].highBloodPressure + "/" + res1.dataList[0].lowBloodPressure + " mmHg";
                                }
                            }
                            else
                            {
                                bloodLBL.Text = AppResources.lbl_MMHG;
                            }
                            if (res1.dataList[0].bloodGlucose != null)
                            {
                                if (res1.dataList[0].bloodGlucose.Equals("Client Refused"))
                                {
                                    glucoseLBL.Text = res1.dataList[0].bloodGlucose;
                                }
                                else
                                {
                                    glucoseLBL.Text = res1.dataList[0].bloodGlucose + " mg/dl";
                                }
                            }
                            else
                            {
                                glucoseLBL.Text = AppResources.lbl_MGDL;
                            }
                            if (res1.dataList[0].respirations != null)
                            {
                                if (res1.dataList[0].respirations.Equals("Client Refused"))
                                {
                                    respirationLBL.Text = res1.dataList[0].respirations;
                                }
                                else
                                {
                                    respirationLBL.Text = res1.dataList[0].respirations + " bmp";
                                }
                            }
                            else
                            {
                                // The online defaults for respirations and pulse are the literal
                                // "-- bmp", while the offline path uses the lbl_BMP resource.
                                respirationLBL.Text = "-- bmp";
                            }
                            if (res1.dataList[0].pulse != null)
                            {
                                if (res1.dataList[0].pulse.Equals("Client Refused"))
                                {
                                    pulseLBL.Text = res1.dataList[0].pulse;
                                }
                                else
                                {
                                    pulseLBL.Text = res1.dataList[0].pulse + " bmp";
                                }
                            }
                            else
                            {
                                pulseLBL.Text = "-- bmp";
                            }
                            if (res1.dataList[0].temperature != null)
                            {
                                if (res1.dataList[0].temperature.Equals("Client Refused"))
                                {
                                    temperatureLBL.Text = res1.dataList[0].temperature;
                                }
                                else
                                {
                                    temperatureLBL.Text = res1.dataList[0].temperature + " f";
                                }
                            }
                            else
                            {
                                temperatureLBL.Text = AppResources.lbl_F;
                            }
                        }

                        // This call event is logged for every parsed response, whatever its code.
                        Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Call WS /VitalsWS/getShiftVitals", new Dict
                        {
                            { "User Email", CareWorker.Utils.Settings.Email },
                            { "Response Message", res1.ResponseMessage },
                            { "Response Code", res1.ResponseCode },
                        });
                    }

                }
                else
                {
                    // Offline weight loops over every stored row for the appointment, so the last
                    // row returned sets the label. With no rows the label is not touched at all,
                    // unlike the other vitals, which fall back to a default.
                    List<VitalsWeight_Table> vitalsWeight_Table = (await dbOffline.GetVitalsWeight(Shift_Summaries.shiftDetails_List[indexValue].appointmentId)).ToList();
                    var responseCount = vitalsWeight_Table.Count;
                    for (int i = 0; i < vitalsWeight_Table.Count; i++)
                    {
                        if (vitalsWeight_Table[i].Weight != null)
                        {
                            if (vitalsWeight_Table[i].Weight.Equals("Client Refused"))
                            {
                                weightLBL.Text = vitalsWeight_Table[i].Weight;
                            }
                            else
                            {
                                weightLBL.Text = vitalsWeight_Table[i].Weight + " lb";
                            }
                        }
                        else
                        {
                            weightLBL.Text = AppResources.lbl_LB;
                        }
                    }
                    // Refusal rows written offline carry the refusal text in both columns, so they
                    // pass this null check and are shown by the refusal branch.
                    List<VitalsBP_Table> vitalsBP_Table = (await dbOffline.GetVitalsBP(Shift_Summaries.shiftDetails_List[indexValue].appointmentId)).ToList();
                    var bpCount = vitalsBP_Table.Count;
                    // Each offline table other than weight is read at index 0, so an appointment
                    // with no stored row of that kind shows the default for that label only.
                    if (bpCount > 0 && vitalsBP_Table[0].HighBloodPressure != null && vitalsBP_Table[0].LowBloodPressure != null)
                    {
                        if (vitalsBP_Table[0].HighBloodPressure.Equals("Client Refused"))
                        {
                            bloodLBL.Text = vitalsBP_Table[0].HighBloodPressure;
                        }
                        else
                        {
                            bloodLBL.Text = vitalsBP_Table[0].HighBloodPressure + "/" + vitalsBP_Table[0].LowBloodPressure + " mmHg";
                        }
                    }
                    else
                    {
                        bloodLBL.Text = AppResources.lbl_MMHG;
                    }
                    // Glucose offline: the row's value with " mg/dl", the refusal text alone, or
                    // lbl_MGDL when there is no usable row.
                    List<BloodGlucose_Table> glucoseTable = (await dbOffline.GetVitalsGlucose(Shift_Summaries.shiftDetails_List[indexValue].appointmentId)).ToList();
                    var glucoseCount = glucoseTable.Count;
                    if (glucoseCount > 0 && glucoseTable[0].BloodGlucose != null)
                    {
                        if (glucoseTable[0].BloodGlucose.Equals("Client Refused"))
                        {
                            glucoseLBL.Text = glucoseTable[0].BloodGlucose;
                        }
                        else
                        {
                            glucoseLBL.Text = glucoseTable[0].BloodGlucose + " mg/dl";
                        }
                    }
                    else
                    {
                        glucoseLBL.Text = AppResources.lbl_MGDL;
                    }
                    // Respirations offline: the row's value with " bmp", the refusal text alone,
                    // or lbl_BMP when there is no usable row.
                    List<Respiration_Table> respTable = (await dbOffline.GetVitalsRespiration(Shift_Summaries.shiftDetails_List[indexValue].appointmentId)).ToList();
                    var respCount = respTable.Count;
                    if (respCount > 0 && respTable[0].Respirations != null)
                    {
                        if (respTable[0].Respirations.Equals("Client Refused"))
                        {
                            respirationLBL.Text = respTable[0].Respirations;
                        }
                        else
                        {
                            respirationLBL.Text = respTable[0].Respirations + " bmp";
                        }
                    }
                    else
                    {
                        respirationLBL.Text = AppResources.lbl_BMP;
                    }
                    // The pulse query returns an ObservableCollection, which is copied to a list
                    // for indexed access.
                    ObservableCollection<Vitals_Table> pulseTable_Result = await dbOffline.GetVitalsPulse(Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                    List<Vitals_Table> pulseTable = pulseTable_Result.ToList();
                    var pulseCount = pulseTable.Count;
                    if (pulseCount > 0 && pulseTable[0].Pulse != null)
                    {
                        if (pulseTable[0].Pulse.Equals("Client Refused"))
                        {
                            pulseLBL.Text = pulseTable[0].Pulse;
                        }
                        else
                        {
                            pulseLBL.Text = pulseTable[0].Pulse + " bmp";
                        }
                    }
                    else
                    {
                        pulseLBL.Text = AppResources.lbl_BMP;
                    }
                    // Temperature offline: the row's value with " f", the refusal text alone, or
                    // lbl_F when there is no usable row.
                    List<Temperature_Table> tempTable = (await dbOffline.GetVitalsTemp(Shift_Summaries.shiftDetails_List[indexValue].appointmentId)).ToList();
                    var tempCount = pulseTable.Count;
                    if (tempTable.Count > 0 && tempTable[0].Temperature != null)
                    {
                        if (tempTable[0].Temperature.Equals("Client Refused"))
                        {
                            temperatureLBL.Text = tempTable[0].Temperature;
                        }
                        else
                        {
                            temperatureLBL.Text = tempTable[0].Temperature + " f";
                        }
                    }
                    else
                    {
                        temperatureLBL.Text = AppResources.lbl_F;
                    }
                }

            }
            catch (Exception ex)
            {
                // Load failures, from network, parsing, an empty list or the database, are logged
                // under a call-specific event name. They leave any labels not yet set unchanged.
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception in WS /VitalsWS/getShiftVitals", new Dict
                {
                        { "User Email", CareWorker.Utils.Settings.Email },
                        { "Exception", ex.StackTrace },
                        { "Exception Message", ex.Message }
                });
            }
        }

        /// <summary>
        /// Toggles one checkbox row. The sender is the tapped row layout, its parent carries the
        /// group's ClassId, and the row holds the image at index 0 and the label at index 1. For
        /// the refusal group, checking stores the label text in strRefused and disables both
        /// entries; unchecking clears the text and re-enables them.
        /// </summary>
        private void CheckBoxclicked_Tapped(object sender, EventArgs e)
        {
            try
            {
                StackLayout checkBox_StackLayout = (StackLayout)sender;
                StackLayout parentStcakLay = (StackLayout)checkBox_StackLayout.Parent;

                // This local variable shadows the field of the same name. For the refusal row it
                // refers to the same image that the field holds.
                var checkUncheck = (Image)checkBox_StackLayout.Children[0];
                var optionLbl = (Label)checkBox_StackLayout.Children[1];


                // Assigning a string to Source creates a file image source whose ToString is
                // "File: " followed by the name. These comparisons rely on that. A source of any
                // other kind matches neither branch, and the tap does nothing.
                if (checkUncheck.Source.ToString().Equals("File: check_box_Unchecked.png"))
                {
                    checkUncheck.Source = "check_box_Checked.png";

                    if (parentStcakLay.ClassId.Equals("refused"))
                    {
                        // The entries are disabled so no new text can be typed while the refusal
                        // is checked. Text typed before checking stays, and OnOKButtonClicked
                        // prefers that text over the refusal.
                        strRefused = optionLbl.Text;
                        EnteredRecord.IsEnabled = false;
                        EnteredRecord2.IsEnabled = false;
                    }
                }
                else if (checkUncheck.Source.ToString().Equals("File: check_box_Checked.png"))
                {
                    checkUncheck.Source = "check_box_Unchecked.png";

                    if (parentStcakLay.ClassId.Equals("refused"))
                    {
                        // Unchecking restores the entries and clears the refusal, so an empty
                        // entry saves nothing.
                        strRefused = "";
                        EnteredRecord.IsEnabled = true;
                        EnteredRecord2.IsEnabled = true;
                    }

                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Dict
                {
                        { "Exception ", ex.StackTrace },
                        { "Exception Message ", ex.Message },
                        { "Exception Class ", "Vitals_Wellness" }
                });
            }
        }


        /// <summary>
        /// Shape of both service responses. Json.NET matches JSON property names to these
        /// properties without regard to case. Only GetDoneData reads dataList.
        /// </summary>
        public class JsonResponse
        {
            public String ResponseCode { get; set; }
            public String ResponseMessage { get; set; }
            public GetData[] dataList { get; set; }
        }


        /// <summary>
        /// One set of saved vitals. Every value is a string, so a reading and the refusal text
        /// "Client Refused" share the same field, and null means nothing was recorded.
        /// </summary>
        public class GetData
        {
            public String weight { get; set; }
            public String highBloodPressure { get; set; }
            public String lowBloodPressure { get; set; }
            public String bloodGlucose { get; set; }
            public String respirations { get; set; }
            public String pulse { get; set; }
            public String temperature { get; set; }
        }

    }

}
