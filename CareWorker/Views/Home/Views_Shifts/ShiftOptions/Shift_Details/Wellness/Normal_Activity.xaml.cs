/*
 * Shows the nine daily activities for one client's shift as toggle buttons and records which ones
 * the caregiver marks. Each button stands for one activity: its grey image means the activity is
 * selected, and a matching flag field holds "1" for selected or "0" for not. When the page opens,
 * the constructor starts CallServiceGetData, which sets the flags and images from the wellness web
 * service when the device has internet access, or from the local database when it does not.
 * ClickedSave joins the nine flags into a '~'-separated string and passes it to
 * CallServiceSaveData. That method posts the string to the web service when online, or writes a
 * row to the local database when offline, and then closes the page on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Segment;

namespace CareWorker.Views.Home.Views_Shifts.ShiftOptions.Shift_Details.Wellness
{
    public partial class Normal_Activity : ContentPage
    {
        /// <summary>
        /// Position of the current shift in Shift_Summaries.shiftDetails_List; every appointment ID
        /// and client lookup on this page reads that entry.
        /// </summary>
        int indexValue;
        /// <summary>
        /// Activity names in the same order as the flags strActivityStatus1 to 9. The save sends
        /// this string next to the joined flags, so each flag lines up with the name at the same
        /// position.
        /// </summary>
        string strActivity = "Friends~Tv~Gaming~Travel~Music~Reading~Shopping~Exercise~EatOut";
        /// <summary>
        /// The joined status string. ClickedSave fills it just before saving, and both save paths
        /// send it as activityStatus.
        /// </summary>
        string strActivityStatus = "";
        /// <summary>
        /// One "0"/"1" flag per activity, in the order of strActivity: 1 Friends, 2 Tv, 3 Gaming, 4
        /// Travel, 5 Music, 6 Reading, 7 Shopping, 8 Exercise, 9 EatOut. Each starts at "0" and
        /// becomes "1" when loaded data or a button tap marks that activity.
        /// </summary>
        string strActivityStatus1 = "0", strActivityStatus2 = "0", strActivityStatus3 = "0", strActivityStatus4 = "0", strActivityStatus5 = "0", strActivityStatus6 = "0", strActivityStatus7 = "0", strActivityStatus8 = "0", strActivityStatus9 = "0";

        string strActivityFriends = "", strActivityTV = "", strActivityGame = "", strActivityTravel = "", strActivityMusic = "", strActivityReading = "", strActivityShop = "", strActivityExe = "", strActivityEat = "";

        /// <summary>
        /// Local database handle for offline loads and saves. Only the int constructor sets it, so
        /// the offline paths depend on the page being built through that constructor.
        /// </summary>
        LocalDB.DBConnection dbOffline;
        /// <summary>
        /// Builds only the XAML. It leaves indexValue at 0 and dbOffline unset, and it loads no
        /// data.
        /// </summary>
        public Normal_Activity()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Main entry point. indexValue must be set before anything reads the shift list, and
        /// InitializeComponent must run before the named controls below are touched.
        /// </summary>
        public Normal_Activity(int indexValue)
        {
            this.indexValue = indexValue;
            InitializeComponent();
            try
            {
                dbOffline = LocalDB.DBConnection.DefaultManager;
                Analytics.Client.Screen(Utils.Settings.EmployeUUID, "Normal Activity Screen", new Segment.Model.Properties() { { "type", "Caregiver App" } });

                // Builds the heading from a resource prefix and the client name of the selected
                // shift. An index outside the list throws here, and the catch below logs the
                // error.
                act_label_name.Text = CareWorker.Resources.AppResources.lbl_What + Shift_Summaries.shiftDetails_List[indexValue].careClientName + " did today ?";
                // Starts the load without awaiting it, so the constructor returns while the data
                // is still arriving. The loader shows and hides its own busy indicator.
                this.CallServiceGetData();

                // The badge goes on the second toolbar item (index 1), with the stored badge count
                // as text and white on red as the colours.
                if (ToolbarItems.Count > 0)
                {
                    DependencyService.Get<CareWorker.Interfaces.IToolbarItemBadgeService>()
                                     .SetBadge(this, ToolbarItems[1],
                                     Utils.Settings.badgeCount.ToString() ?? "", Color.Red, Color.White);
                }

            }
            catch (Exception ex)
            {
                // Logs any failure during construction to analytics with the stack trace and
                // message, instead of letting the page constructor throw.
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Mood_Form" } });
            }


        }
        /// <summary>
        /// Loads the activities already recorded for this appointment and sets both the flags and
        /// the grey images. It only ever sets flags to "1" and never back to "0", so anything the
        /// caregiver has already toggled stays as it is. It decides between the web service and the
        /// local database with a single connectivity check at the start.
        /// </summary>
        public async System.Threading.Tasks.Task CallServiceGetData()
        {
            try
            {
                // Shows the loading overlay. Both the normal end and the outer catch hide it
                // again.
                indicatorLayout.IsVisible = true; lblLoad.IsVisible = true;
                actIndicator2.IsVisible = true;
                actIndicator2.IsRunning = true;


                if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                {
                    try
                    {
                        using (var client = new HttpClient())
                        {


                            // The request body names the appointment and asks for the "mood" tab,
                            // and the session token goes in as a form field rather than as a
                            // header.
                            var post1 = new FormUrlEncodedContent(new[]
                            {
                                            new KeyValuePair<string, string>("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId),
                                            new KeyValuePair<string, string>("tabName", "mood"),
                                            new KeyValuePair<string, string>("jwtToken",Utils.Settings.SessionId),

                            });

                            var response = await client.PostAsync(CareWorker.Data.Constants.baseUrl + CareWorker.Data.Constants.getWellnessByAppointment, post1);
                            // Any status other than success throws here. The inner catch logs it,
                            // and no flags change.
                            response.EnsureSuccessStatusCode();
                            string result = await response.Content.ReadAsStringAsync();
                            var jsonResult = JsonConvert.DeserializeObject<JsonResponsegetMood>(result);
                            // "102" is the response code that this page treats as success, both
                            // here and in the save path. With any other code the page keeps its
                            // defaults.
                            if (jsonResult.ResponseCode.Equals("102"))
                            {
                                // If the service returns several entries, each one can only add
                                // selections, so the result is their union. For example, one entry
                                // with Friends and another with Music leaves both flags at "1".
                                foreach (var item in jsonResult.list)
                                {
                                    var sleepQuality = item.sleepQuality;
                                    var overAllMood = item.overAllMood;

                                    // The null check comes before Equals, so a missing activity
                                    // field is skipped rather than throwing. Only the exact string
                                    // "1" counts as selected.
                                    if (item.activityList.Friends != null && item.activityList.Friends.Equals("1"))
                                    {
                                        btnFriends.Image = "friends_gray.png"; strActivityStatus1 = "1";
                                    }
                                    if (item.activityList.Music != null && item.activityList.Music.Equals("1"))
                                    {
                                        btnMusic.Image = "music_gray.png"; strActivityStatus5 = "1";
                                    }
                                    if (item.activityList.Gaming != null && item.activityList.Gaming.Equals("1"))
                                    {
                                        btnGame.Image = "game_gray.png"; strActivityStatus3 = "1";
                                    }
                                    if (item.activityList.TV != null && item.activityList.TV.Equals("1"))
                                    {
                                        btnTv.Image = "tv_gray.png"; strActivityStatus2 = "1";
                                    }
                                    if (item.activityList.Travel != null && item.activityList.Travel.Equals("1"))
                                    {
                                        btnTravel.Image = "travel_gray.png"; strActivityStatus4 = "1";
                                    }
                                    if (item.activityList.Reading != null && item.activityList.Reading.Equals("1"))
                                    {
                                        btnReading.Image = "reading_gray.png"; strActivityStatus6 = "1";
                                    }
                                    if (item.activityList.Shopping != null && item.activityList.Shopping.Equals("1"))
                                    {
                                        btnShopping.Image = "shopping_gray.png"; strActivityStatus7 = "1";
                                    }
                                    if (item.activityList.Exercise != null && item.activityList.Exercise.Equals("1"))
                                    {
                                        btnExercise.Image = "exercise_gray.png"; strActivityStatus8 = "1";
                                    }
                                    if (item.activityList.EatOut != null && item.activityList.EatOut.Equals("1"))
                                    {
                                        btnEat.Image = "eat_gray.png"; strActivityStatus9 = "1";
                                    }
                                }
                            }

                            //// End of Online Flow


                        }
                    }
                    catch(Exception ex)
                    {
                        // Network, HTTP status and JSON errors are logged here. The code then
                        // falls through to hide the indicator as it would after a normal load.
                        Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Mood_Form" } });
                        ex.GetBaseException();
                    }
                }
                else
                {

                    // Offline path: reads the stored rows for this appointment and uses only the
                    // first one.
                    var wellnessActivityData = (await dbOffline.GetWellnessActivity(Shift_Summaries.shiftDetails_List[indexValue].appointmentId)).ToList();
                    if (wellnessActivityData.Count > 0)
                    {
                        var sleepQuality = wellnessActivityData[0].SleepQuality;
                        var overAllMood = wellnessActivityData[0].OverAllMood;

                        // ActivityStatus is split on '~' and read by position in the
                        // Friends~Tv~Gaming~…~EatOut order. For example, "1~0~0~0~1~0~0~0~0"
                        // selects Friends and Music. The string must have at least nine parts;
                        // with fewer, the indexing throws and the outer catch logs the error and
                        // hides the indicator.
                        var strActivity = wellnessActivityData[0].ActivityStatus.Split('~');
                        // The split values are copied onto the row object so the checks below can
                        // use named fields. The row is only read here and is not written back to
                        // the database.
                        wellnessActivityData[0].friends = strActivity[0];
                        wellnessActivityData[0].tV = strActivity[1];
                        wellnessActivityData[0].gaming = strActivity[2];
                        wellnessActivityData[0].travel = strActivity[3];
                        wellnessActivityData[0].music = strActivity[4];
                        wellnessActivityData[0].reading = strActivity[5];
                        wellnessActivityData[0].shopping = strActivity[6];
                        wellnessActivityData[0].exercise = strActivity[7];
                        wellnessActivityData[0].eatOut = strActivity[8];

                        // Same mapping as the online branch: a field holding "1" turns the button
                        // grey and sets the flag with the same position.
                        if (wellnessActivityData[0].friends != null && wellnessActivityData[0].friends.Equals("1"))
                        {
                            btnFriends.Image = "friends_gray.png"; strActivityStatus1 = "1";
                        }
                        if (wellnessActivityData[0].music != null && wellnessActivityData[0].music.Equals("1"))
                        {
                            btnMusic.Image = "music_gray.png"; strActivityStatus5 = "1";
                        }
                        if (wellnessActivityData[0].gaming != null && wellnessActivityData[0].gaming.Equals("1"))
                        {
                            btnGame.Image = "game_gray.png"; strActivityStatus3 = "1";
                        }
                        if (wellnessActivityData[0].tV != null && wellnessActivityData[0].tV.Equals("1"))
                        {
                            btnTv.Image = "tv_gray.png"; strActivityStatus2 = "1";
                        }
                        if (wellnessActivityData[0].travel != null && wellnessActivityData[0].travel.Equals("1"))
                        {
                            btnTravel.Image = "travel_gray.png"; strActivityStatus4 = "1";
                        }
                        if (wellnessActivityData[0].reading != null && wellnessActivityData[0].reading.Equals("1"))
                        {
                            btnReading.Image = "reading_gray.png"; strActivityStatus6 = "1";
                        }
                        if (wellnessActivityData[0].shopping != null && wellnessActivityData[0].shopping.Equals("1"))
                        {
                            btnShopping.Image = "shopping_gray.png"; strActivityStatus7 = "1";
                        }
                        if (wellnessActivityData[0].exercise != null && wellnessActivityData[0].exercise.Equals("1"))
                        {
                            btnExercise.Image = "exercise_gray.png"; strActivityStatus8 = "1";
                        }
                        if (wellnessActivityData[0].eatOut != null && wellnessActivityData[0].eatOut.Equals("1"))
                        {
                            btnEat.Image = "eat_gray.png"; strActivityStatus9 = "1";
                        }

                    }

                }
                // Hides the overlay after both the online and the offline path, including after
                // the inner catch has handled an online failure.
                indicatorLayout.IsVisible = false; lblLoad.IsVisible = false;
                actIndicator2.IsVisible = false;
                actIndicator2.IsRunning = false;
            }
            catch(Exception ex)
            {
                // Hides the overlay if the offline read or anything else fails, so the page does
                // not stay stuck showing the loader.
                indicatorLayout.IsVisible = false; lblLoad.IsVisible = false;
                actIndicator2.IsVisible = false;
                actIndicator2.IsRunning = false;
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Mood_Form" } });
            }
        }
      
        /// <summary>
        /// Saves strActivityStatus, which ClickedSave must have built first. Online, it posts the
        /// flags to the service and reports the outcome. Offline, it writes a local row and always
        /// reports success. Either way it pops the page only after a save that succeeded.
        /// </summary>
        public async System.Threading.Tasks.Task CallServiceSaveData()
        {
            try
            {


                // Connectivity is checked again at save time, so a page loaded online can still
                // save offline, and the other way round.
                if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                {
                    indicatorLayout.IsVisible = true; lblLoad.IsVisible = true;
                    actIndicator2.IsVisible = true;
                    actIndicator2.IsRunning = true;

                    try
                    {
                        using (var client = new HttpClient())
                        {


                            // The body carries the names string and the joined flags, sent as
                            // separate fields. Sleep quality and mood go as empty strings from
                            // this screen.
                            var post1 = new FormUrlEncodedContent(new[]
                            {
                                            new KeyValuePair<string, string>("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId),
                                            new KeyValuePair<string, string>("caregiverUUID", Utils.Settings.EmployeUUID),
                                             new KeyValuePair<string, string>("jwtToken",Utils.Settings.SessionId),
                                            new KeyValuePair<string, string>("careClientUUID", Shift_Summaries.shiftDetails_List[indexValue].uuid),

                                            new KeyValuePair<string, string>("activity", strActivity),
                                            new KeyValuePair<string, string>("activityStatus",strActivityStatus),
                                            new KeyValuePair<string, string>("sleepQuality", ""),
                                            new KeyValuePair<string, string>("overAllMood", ""),
                            });

                            var response = await client.PostAsync(CareWorker.Data.Constants.baseUrl + CareWorker.Data.Constants.addWellNessMood, post1);
                            response.EnsureSuccessStatusCode();
                            string result = await response.Content.ReadAsStringAsync();
                            // Only ResponseCode is read from the reply; ResponseMessage is
                            // ignored.
                            var jsonResult = JsonConvert.DeserializeObject<JsonResponseSaveFood>(result);
                            var responseCode = jsonResult.ResponseCode;
                            // Hides the overlay before the alerts, so the spinner is gone while
                            // the dialog is showing.
                            indicatorLayout.IsVisible = false; lblLoad.IsVisible = false;
                            actIndicator2.IsVisible = false;
                            actIndicator2.IsRunning = false;

                            // On "102" the page shows a success alert and then navigates back once
                            // it is closed. Any other code shows an error alert and leaves the
                            // page open so the user can try again.
                            if (responseCode.Equals("102"))
                            {
                                await DisplayAlert(CareWorker.Resources.AppResources.alert_message, CareWorker.Resources.AppResources.alert_feedingrecords_saveSuccess, CareWorker.Resources.AppResources.alert_ok);
                                await Navigation.PopAsync();
                            }
                            else
                            {
                                await DisplayAlert(CareWorker.Resources.AppResources.alert_message, CareWorker.Resources.AppResources.alert_feedingrecords_saveError, CareWorker.Resources.AppResources.alert_ok);
                            }

                            // End of Online Flow


                        }
                    }
                    catch(Exception ex)
                    {
                        // Errors from the request, the status check or JSON parsing end up here.
                        // No alert is shown for them; they are only logged.
                        lblLoad.IsVisible = false; indicatorLayout.IsVisible = false;
                        ex.GetBaseException();
                        Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Mood_Form" } });
                    }

                }
                else
                {
                    // Offline, the page builds the row that will be stored. It holds the same
                    // fields the online request would send, including the session token.
                    var wellnessActivityTableData = new LocalDB.Tables.Wellness_Activity_Table
                    {
                        AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId,
                        Activity = strActivity,
                        ActivityStatus = strActivityStatus,
                        CareClientUUID = Shift_Summaries.shiftDetails_List[indexValue].uuid,
                        JwtToken = Utils.Settings.SessionId,
                        SleepQuality = "",
                        OverAllMood = "",
                        CaregiverUUID = Utils.Settings.EmployeUUID
                    };
                    // Looks up an existing row for the appointment so the new row can keep the
                    // SleepQuality and OverAllMood already stored. Without this step, those values
                    // would be replaced with empty strings.
                    var wellnessActivityAvailable = (await dbOffline.GetWellnessActivity(Shift_Summaries.shiftDetails_List[indexValue].appointmentId)).ToList();
                    if (wellnessActivityAvailable.Count > 0)
                    {
                        wellnessActivityTableData.SleepQuality = wellnessActivityAvailable[0].SleepQuality;
                        wellnessActivityTableData.OverAllMood = wellnessActivityAvailable[0].OverAllMood;
                    }
                    // The call is not awaited, so the success alert and the pop go ahead without
                    // waiting for the write or checking its result.
                    dbOffline.AddWellnessActivity(wellnessActivityTableData);
                    await DisplayAlert(CareWorker.Resources.AppResources.alert_message, CareWorker.Resources.AppResources.alert_feedingrecords_saveSuccess, CareWorker.Resources.AppResources.alert_ok);
                    await Navigation.PopAsync();
                }

            }
            catch(Exception ex)
            {
                // Catches failures from either save path, including the local lookup and the
                // alerts, and only logs them.
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Mood_Form" } });

            }
        }

        
        
        /// <summary>
        /// Friends toggle. The current state is read back from the button image: Xamarin.Forms file
        /// image sources render as "File: " followed by the file name. A plain image selects the
        /// activity and greys the button; a grey image does the reverse. Any other image leaves the
        /// flag as it is.
        /// </summary>
        private void Handle_Clicked(object sender, EventArgs e)
        {
            try
            {
                
                // This cast assumes the handler is only wired to a Button; any other sender
                // throws, and the catch logs it.
                var btn = (Button)sender;
                if (btn.Image.ToString().Equals("File: friends.png"))
                {
                    btn.Image = "friends_gray.png";
                    strActivityStatus1 = "1";
                }
                else if (btn.Image.ToString().Equals("File: friends_gray.png"))
                {
                    btn.Image = "friends.png";
                    strActivityStatus1 = "0";
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Mood_Form" } });
            }
        }

        /// <summary>
        /// Opens the notifications page. PushAsync is not awaited, so the try only catches errors
        /// raised before the push returns its task.
        /// </summary>
        void OnNotificationCLick(object sender, EventArgs e)
        {
            try
            {
                Navigation.PushAsync(new CareWorker.Views.Home.Notification_Form());
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Mood_Form" } });
            }
        }
        /// <summary>
        /// Tv toggle, setting flag 2. It follows the same image round-trip as the Friends handler.
        /// </summary>
        private void btnTvClicked(object sender, EventArgs e)
        {
            try
            {
                var btn = (Button)sender;
                if (btn.Image.ToString().Equals("File: tv.png"))
                {
                    btn.Image = "tv_gray.png";
                    strActivityStatus2 = "1";
                }
                else if (btn.Image.ToString().Equals("File: tv_gray.png"))
                {
                    btn.Image = "tv.png";
                    strActivityStatus2 = "0";
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Mood_Form" } });
            }
        }

        /// <summary>
        /// Gaming toggle, setting flag 3. Both image names must match those used by the loader in
        /// CallServiceGetData, or a loaded selection cannot be turned off.
        /// </summary>
        private void btnGameClicked(object sender, EventArgs e)
        {
            try
            {
                var btn = (Button)sender;
                if (btn.Image.ToString().Equals("File: game.png"))
                {
                    btn.Image = "game_gray.png";
                    strActivityStatus3 = "1";
                }
                else if (btn.Image.ToString().Equals("File: game_gray.png"))
                {
                    btn.Image = "game.png";
                    strActivityStatus3 = "0";
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Mood_Form" } });
            }
        }

        /// <summary>
        /// Travel toggle, setting flag 4.
        /// </summary>
        private void btnTravelClicked(object sender, EventArgs e)
        {
            try
            {
                var btn = (Button)sender;
                if (btn.Image.ToString().Equals("File: travel.png"))
                {
                    btn.Image = "travel_gray.png";
                    strActivityStatus4 = "1";
                }
                else if (btn.Image.ToString().Equals("File: travel_gray.png"))
                {
                    btn.Image = "travel.png";
                    strActivityStatus4 = "0";
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Mood_Form" } });
            }
        }

        /// <summary>
        /// Music toggle, setting flag 5. The flag number follows the position in strActivity, not
        /// the order of the buttons on screen.
        /// </summary>
        private void btnMusicClicked(object sender, EventArgs e)
        {
            try
            {
                var btn = (Button)sender;
                if (btn.Image.ToString().Equals("File: music.png"))
                {
                    btn.Image = "music_gray.png";
                    strActivityStatus5 = "1";
                }
                else if (btn.Image.ToString().Equals("File: music_gray.png"))
                {
                    btn.Image = "music.png";
                    strActivityStatus5 = "0";
                }
            }
            catch (Exception ex)
            {

                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Mood_Form" } });
            }
        }

        /// <summary>
        /// Reading toggle, setting flag 6.
        /// </summary>
        private void btnReadingClicked(object sender, EventArgs e)
        {
            try
            {
                var btn = (Button)sender;
                if (btn.Image.ToString().Equals("File: reading.png"))
                {
                    btn.Image = "reading_gray.png";
                    strActivityStatus6 = "1";
                }
                else if (btn.Image.ToString().Equals("File: reading_gray.png"))
                {
                    btn.Image = "reading.png";
                    strActivityStatus6 = "0";
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Mood_Form" } });
            }
        }

        /// <summary>
        /// Shopping toggle, setting flag 7.
        /// </summary>
        private void btnShoppingClicked(object sender, EventArgs e)
        {
            try
            {
                var btn = (Button)sender;
                if (btn.Image.ToString().Equals("File: shopping.png"))
                {
                    btn.Image = "shopping_gray.png";
                    strActivityStatus7 = "1";
                }
                else if (btn.Image.ToString().Equals("File: shopping_gray.png"))
                {
                    btn.Image = "shopping.png";
                    strActivityStatus7 = "0";
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Mood_Form" } });
            }
        }

        /// <summary>
        /// Exercise toggle, setting flag 8.
        /// </summary>
        private void btnExerciseClicked(object sender, EventArgs e)
        {
            try
            {
                var btn = (Button)sender;
                if (btn.Image.ToString().Equals("File: exercise.png"))
                {
                    btn.Image = "exercise_gray.png";
                    strActivityStatus8 = "1";
                }
                else if (btn.Image.ToString().Equals("File: exercise_gray.png"))
                {
                    btn.Image = "exercise.png";
                    strActivityStatus8 = "0";
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Mood_Form" } });
            }
        }

        /// <summary>
        /// EatOut toggle, setting flag 9. Here the unselected image is "eat_out.png", not
        /// "eat.png", so the loader and this handler share only the grey image name.
        /// </summary>
        private void btnEatClicked(object sender, EventArgs e)
        {
            try
            {
                var btn = (Button)sender;
                if (btn.Image.ToString().Equals("File: eat_out.png"))
                {
                    btn.Image = "eat_gray.png";
                    strActivityStatus9 = "1";
                }
                else if (btn.Image.ToString().Equals("File: eat_gray.png"))
                {
                    btn.Image = "eat_out.png";
                    strActivityStatus9 = "0";
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Normal_Activity" } });
            }
        }

        private void ClickedSave(object sender, EventArgs e)
        {
            try
            {

                // Joins the nine flags in strActivity order. For example, with Friends and Music
                // selected the result is "1~0~0~0~1~0~0~0~0".
                strActivityStatus = strActivityStatus1 + "~" + strActivityStatus2 + "~" + strActivityStatus3 + "~" + strActivityStatus4 + "~" + strActivityStatus5 + "~" + strActivityStatus6 + "~" + strActivityStatus7 + "~" + strActivityStatus8 + "~" + strActivityStatus9;


                if (strActivityStatus.Equals(""))
                {

                    DisplayAlert(CareWorker.Resources.AppResources.alert_message, CareWorker.Resources.AppResources.alert_normalactivity_saveWarn, CareWorker.Resources.AppResources.alert_ok);
                }
                else
                {
                    // Starts the save without awaiting it. The alerts, the navigation and any
                    // errors are all handled inside CallServiceSaveData.
                    this.CallServiceSaveData();
                }


            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Mood_Form" } });
            }
        }

        /// <summary>
        /// Reply from the save endpoint. Only ResponseCode is read, and it is compared with "102".
        /// </summary>
        public class JsonResponseSaveFood
        {
            public string ResponseCode { get; set; }
            public string ResponseMessage { get; set; }
        }
        /// <summary>
        /// Reply from the wellness read endpoint. The list holds per-appointment entries, and the
        /// loader reads each entry's activityList for "1" values.
        /// </summary>
        class JsonResponsegetMood
        {
            public string ResponseCode { get; set; }
            public string ResponseMessage { get; set; }
            public CareWorker.Models.ResponseJSON.JsonResponseGetMoodList[] list { get; set; }
        }
    }
}
