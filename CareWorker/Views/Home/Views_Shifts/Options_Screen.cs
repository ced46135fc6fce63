/*
 * Sets the clock-in, clock-out, details and drive tiles of a shift's options page from offline
 * check-in records, and opens the clock-in page when its tile is tapped. Select_FromCalender loads
 * the check-in rows for the appointment at indexValue in Shift_Summaries.shiftDetails_List. It
 * then toggles gestures, images and colours from each row's check-in and check-out times.
 * ClockInShift picks one of two ClockIn constructors by isFacilityShift. Both methods report
 * exceptions to Segment under the employee's UUID instead of rethrowing.
 */
using CareWorker.Resources;
using CareWorker.Utils;
using CareWorker.LocalDB;
using CareWorker.LocalDB.Tables;
using CareWorker.Views;
using CareWorker.Views.Home.Views_Shifts.ShiftOptions;
using FormsPinView;
using Newtonsoft.Json.Linq;
using Plugin.Settings;
using Segment;
using Syncfusion.SfSchedule.XForms;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace CareWorker.Views.Home.Views_Shifts
{
    public partial class Options_Screen : ContentPage
    {
        public async Task Select_FromCalender()
        {
            try
            {

                // Rows are handled in order, and a later row overwrites tile states set by an
                // earlier one unless the loop breaks at an open check-in. An empty result leaves
                // every tile unchanged.
                foreach (var item in (await dbOffline.GetFacilityCheckedInData(Shift_Summaries.shiftDetails_List[indexValue].appointmentId)).ToList())
                {

                    if (!string.IsNullOrWhiteSpace(item.CheckInTime))
                    {
                        // After a break this holds the open check-in's id. Otherwise it holds the
                        // id of the last checked-in row reached.
                        strCheckedInId = item.CheckinId;
                        // Removing the tap recognizer, not only greying the tile, is what stops
                        // ClockInShift from running again for a shift already checked into.
                        clockin_frame.GestureRecognizers.Remove(clockin_Tap);
                        clockin_frame.BorderColor = Color.LightGray;
                        clockin_Img.Source = "clockin_disabled.png";
                        clockin_Lbl.TextColor = Color.LightGray;

                        clockOut_Btn.Source = "clockout_enabled.png";
                        clockOut_Frame.BorderColor = Color.FromHex("#393f4d");
                        clockOut_Label.TextColor = Color.FromHex("#393f4d");
                        clockOut_Frame.IsEnabled = true;


                        // Details activity
                        details_Frame.IsEnabled = true;

                        // Only a null CheckOutTime counts as still clocked in; an empty string
                        // takes the else branch and greys the details tile. The break lets the
                        // first open check-in win over any rows after it.
                        if (item.CheckOutTime is null)
                        {
                            // While clocked in, the details tile is shown as active and the drive
                            // tile loses its tap handler below.
                            shiftBtn.Source = "clientlists_enabled.png";
                            details_Label.TextColor = Color.FromHex("#393f4d");
                            details_Label.Text = AppResources.optionscreen_facilitydetails;



                            // disablee dive
                            drive_frame.GestureRecognizers.Remove(ClickReadyDrive);
                            drive_frame.BorderColor = Color.LightGray;
                            drive_Label.TextColor = Color.LightGray;
                            break;
                        }
                        else
                        {

                            details_Label.Text = AppResources.optionscreen_facilitydetails;
                            shiftBtn.Source = "clientlist_disabled.png";
                            details_Frame.BorderColor = Color.LightGray;
                            details_Label.TextColor = Color.LightGray;
                        }
                    }
                    else
                    {
                        details_Label.Text = AppResources.optionscreen_facilitydetails;
                        shiftBtn.Source = "clientlist_disabled.png";
                        details_Frame.BorderColor = Color.LightGray;
                        details_Label.TextColor = Color.LightGray;


                        // With no check-in time there is nothing to clock out of, so the clock-out
                        // frame is disabled as well as greyed.
                        clockOut_Btn.Source = "clockout_disabled.png";
                        clockOut_Frame.BorderColor = Color.LightGray;
                        clockOut_Label.TextColor = Color.LightGray;
                        clockOut_Frame.IsEnabled = false;

                    }
                }
            }
            catch (Exception ex)
            {
                #region Events-Segment

                // The exception is swallowed after tracking, so a failed lookup leaves the tiles
                // in whatever state the loop had reached.
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Dictionary<string, object>()
                {
                    {"Exception ", ex.StackTrace },
                    {"Exception Message ", ex.Message },
                    {"Exception Class ", "HomeCare_Form" }
                });

                #endregion
            }
        }
        private async void ClockInShift(object sender, EventArgs e)
        {
            try
            {
                if (isFacilityShift)
                {
                    // Facility shifts give ClockIn fac_shiftId along with the list index; other
                    // shifts pass the index alone. The navigation task is not awaited, so the
                    // click event below is tracked without waiting for the page push.
                    Navigation.PushAsync(new ClockIn(fac_shiftId, indexValue));

                }
                else
                {
                    Navigation.PushAsync(new ClockIn(indexValue));

                }
                #region Events-Segment
                Analytics.Client.Track(Settings.EmployeUUID, "Click on Clock In", new Dictionary<string, object>()
                    {
                        { "User Email",Settings.Email }
                    });

                #endregion

            }
            catch (Exception ex)
            {
                ex.GetBaseException();
                #region Events-Segment

                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Dictionary<string, object>()
                {
                    {"Exception ", ex.StackTrace },
                    {"Exception Message ", ex.Message },
                    {"Exception Class ", "HomeCare_Form" }
                });

                #endregion
            }
        }
    }
}
