/*
 * Handles the "awful" choice for eleven numbered rows, 4 through 14, of the Pain page, plus its
 * save action. Each MoodAwfulN handler stores the localized AppResources.lbl_Awful text in the
 * string field paired with row N. It then sets all five icons of that row, giving the awful icon
 * "awful.png" and the smile, good, meh and bad icons their "_first" images. Every handler reports
 * exceptions the same way, sending an "Exception" event through the Segment client under
 * Settings.EmployeUUID. The mood handlers then rethrow, while ClickedSave stops the exception
 * after reporting it.
 */
using System;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CareWorker.Utils;
using Xamarin.Essentials;

using System.Net.Http;
using Segment;
using Segment.Model;

using Newtonsoft.Json;
using Xamarin.Forms.Maps;
using CareWorker.Resources;

namespace CareWorker.Views.Home.Views_Shifts.ShiftOptions.Shift_Details.Wellness
{
    public partial class Pain : ContentPage
    {
        /// <summary>
        /// Row 4 writes its answer to strElbowLeft. The handler never reads sender or args, so it
        /// gives the same result whichever control raises it, and repeated taps leave the same
        /// state.
        /// </summary>
        private void MoodAwful4(object sender, EventArgs args)
        {
            try
            {
                // The field is written before any icon. If an icon assignment throws, the field
                // already holds the awful label while the row's images may be only partly updated.
                strElbowLeft = AppResources.lbl_Awful;
                // All five icons of the row are written, not just the tapped one. Any icon in this
                // row that showed a different image before is set to the image named here, so the
                // row always ends in one fixed appearance.
                icon_awful_mood4.Source = "awful.png";
                icon_smile_mood4.Source = "smile_first.png";
                icon_good_mood4.Source = "good_first.png";
                icon_meh_mood4.Source = "meh_first.png";
                icon_bad_mood4.Source = "Bad_first.png";
            }
            catch (Exception exception)
            {
                // Builds the Segment property set from the stack trace, the message and the fixed
                // class name "Pain". The keys are stored exactly as written, trailing spaces
                // included, so anything reading these events must match those spellings.
                var properties1 = new Properties();
                properties1.Add("Exception ", exception.StackTrace);
                properties1.Add("Exception Message ", exception.Message);
                properties1.Add("Exception Class ", "Pain");
                // Tracks the event under the identifier in Settings.EmployeUUID. The call runs
                // before the rethrow, so the report is sent even though the exception still
                // reaches the caller.
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", properties1);
                // Rethrowing keeps the failure visible to whatever raised the handler once the
                // report has been made.
                throw exception;
            }
        }
        /// <summary>
        /// Same steps as MoodAwful4, applied to row 5, whose answer goes to strChest.
        /// </summary>
        private void MoodAwful5(object sender, EventArgs args)
        {
            try {
                strChest = AppResources.lbl_Awful;
                icon_awful_mood5.Source = "awful.png";
                icon_smile_mood5.Source = "smile_first.png";
                icon_good_mood5.Source = "good_first.png";
                icon_meh_mood5.Source = "meh_first.png";
                icon_bad_mood5.Source = "Bad_first.png";
            }
            catch (Exception exception)
            {
                var properties1 = new Properties();
                properties1.Add("Exception ", exception.StackTrace);
                properties1.Add("Exception Message ", exception.Message);
                properties1.Add("Exception Class ", "Pain");
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", properties1);
                throw exception;
            }
        }
        /// <summary>
        /// Row 6 stores its answer in strHandRight and updates only the icons that end in 6.
        /// </summary>
        private void MoodAwful6(object sender, EventArgs args)
        {
            try
            {
                strHandRight = AppResources.lbl_Awful;

                icon_awful_mood6.Source = "awful.png";
                icon_smile_mood6.Source = "smile_first.png";
                icon_good_mood6.Source = "good_first.png";
                icon_meh_mood6.Source = "meh_first.png";
                icon_bad_mood6.Source = "Bad_first.png";
            }
            catch (Exception exception)
            {
                var properties1 = new Properties();
                properties1.Add("Exception ", exception.StackTrace);
                properties1.Add("Exception Message ", exception.Message);
                properties1.Add("Exception Class ", "Pain");
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", properties1);
                throw exception;
            }
        }
        /// <summary>
        /// Row 7 stores its answer in strHandLeft and updates only the icons that end in 7.
        /// </summary>
        private void MoodAwful7(object sender, EventArgs args)
        {
            try
            {
                strHandLeft = AppResources.lbl_Awful;

                icon_awful_mood7.Source = "awful.png";
                icon_smile_mood7.Source = "smile_first.png";
                icon_good_mood7.Source = "good_first.png";
                icon_meh_mood7.Source = "meh_first.png";
                icon_bad_mood7.Source = "Bad_first.png";
            }
            catch (Exception exception)
            {
                var properties1 = new Properties();
                properties1.Add("Exception ", exception.StackTrace);
                properties1.Add("Exception Message ", exception.Message);
                properties1.Add("Exception Class ", "Pain");
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", properties1);
                throw exception;
            }
        }
        /// <summary>
        /// Row 8 stores its answer in strKneeRight and updates only the icons that end in 8.
        /// </summary>
        private void MoodAwful8(object sender, EventArgs args)
        {
            try
            {
                strKneeRight = AppResources.lbl_Awful;

                icon_awful_mood8.Source = "awful.png";
                icon_smile_mood8.Source = "smile_first.png";
                icon_good_mood8.Source = "good_first.png";
                icon_meh_mood8.Source = "meh_first.png";
                icon_bad_mood8.Source = "Bad_first.png";
            }
            catch (Exception exception)
            {
                var properties1 = new Properties();
                properties1.Add("Exception ", exception.StackTrace);
                properties1.Add("Exception Message ", exception.Message);
                properties1.Add("Exception Class ", "Pain");
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", properties1);
                throw exception;
            }
        }
        /// <summary>
        /// Row 9 stores its answer in strKneeLeft and updates only the icons that end in 9.
        /// </summary>
        private void MoodAwful9(object sender, EventArgs args)
        {
            try
            {
                strKneeLeft = AppResources.lbl_Awful;

                icon_awful_mood9.Source = "awful.png";
                icon_smile_mood9.Source = "smile_first.png";
                icon_good_mood9.Source = "good_first.png";
                icon_meh_mood9.Source = "meh_first.png";
                icon_bad_mood9.Source = "Bad_first.png";
            }
            catch (Exception exception)
            {
                var properties1 = new Properties();
                properties1.Add("Exception ", exception.StackTrace);
                properties1.Add("Exception Message ", exception.Message);
                properties1.Add("Exception Class ", "Pain");
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", properties1);
                throw exception;
            }
        }
        /// <summary>
        /// Row 10 stores its answer in strFootRight and updates only the icons that end in 10.
        /// </summary>
        private void MoodAwful10(object sender, EventArgs args)
        {
            try
            {
                strFootRight = AppResources.lbl_Awful;

                icon_awful_mood10.Source = "awful.png";
                icon_smile_mood10.Source = "smile_first.png";
                icon_good_mood10.Source = "good_first.png";
                icon_meh_mood10.Source = "meh_first.png";
                icon_bad_mood10.Source = "Bad_first.png";
            }
            catch (Exception exception)
            {
                var properties1 = new Properties();
                properties1.Add("Exception ", exception.StackTrace);
                properties1.Add("Exception Message ", exception.Message);
                properties1.Add("Exception Class ", "Pain");
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", properties1);
                throw exception;
            }
        }
        /// <summary>
        /// Row 11 stores its answer in strFootLeft and updates only the icons that end in 11.
        /// </summary>
        private void MoodAwful11(object sender, EventArgs args)
        {
            try
            {
                strFootLeft = AppResources.lbl_Awful;

                icon_awful_mood11.Source = "awful.png";
                icon_smile_mood11.Source = "smile_first.png";
                icon_good_mood11.Source = "good_first.png";
                icon_meh_mood11.Source = "meh_first.png";
                icon_bad_mood11.Source = "Bad_first.png";
            }
            catch (Exception exception)
            {
                var properties1 = new Properties();
                properties1.Add("Exception ", exception.StackTrace);
                properties1.Add("Exception Message ", exception.Message);
                properties1.Add("Exception Class ", "Pain");
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", properties1);
                throw exception;
            }
        }
        /// <summary>
        /// Row 12 stores its answer in strBack.
        /// </summary>
        private void MoodAwful12(object sender, EventArgs args)
        {
            try
            {
                // Example: after this handler runs, strBack equals AppResources.lbl_Awful and
                // icon_awful_mood12 shows "awful.png". The fields and icons of rows 4 to 11, 13
                // and 14 are left as they were.
                strBack = AppResources.lbl_Awful;
                icon_awful_mood12.Source = "awful.png";
                icon_smile_mood12.Source = "smile_first.png";
                icon_good_mood12.Source = "good_first.png";
                icon_meh_mood12.Source = "meh_first.png";
                icon_bad_mood12.Source = "Bad_first.png";
            }
            catch (Exception exception)
            {
                var properties1 = new Properties();
                properties1.Add("Exception ", exception.StackTrace);
                properties1.Add("Exception Message ", exception.Message);
                properties1.Add("Exception Class ", "Pain");
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", properties1);
                throw exception;
            }
        }
        /// <summary>
        /// Row 13 stores its answer in strHipsRight and updates only the icons that end in 13.
        /// </summary>
        private void MoodAwful13(object sender, EventArgs args)
        {
            try
            {
                strHipsRight = AppResources.lbl_Awful;

                icon_awful_mood13.Source = "awful.png";
                icon_smile_mood13.Source = "smile_first.png";
                icon_good_mood13.Source = "good_first.png";
                icon_meh_mood13.Source = "meh_first.png";
                icon_bad_mood13.Source = "Bad_first.png";
            }
            catch (Exception exception)
            {
                var properties1 = new Properties();
                properties1.Add("Exception ", exception.StackTrace);
                properties1.Add("Exception Message ", exception.Message);
                properties1.Add("Exception Class ", "Pain");
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", properties1);
                throw exception;
            }
        }
        /// <summary>
        /// Row 14, strHipsLeft, is the last row handled here. Adding a row means repeating this
        /// pattern with a new field and a new set of five icons.
        /// </summary>
        private void MoodAwful14(object sender, EventArgs args)
        {
            try {
                strHipsLeft = AppResources.lbl_Awful;
                icon_awful_mood14.Source = "awful.png";
                icon_smile_mood14.Source = "smile_first.png";
                icon_good_mood14.Source = "good_first.png";
                icon_meh_mood14.Source = "meh_first.png";
                icon_bad_mood14.Source = "Bad_first.png";
            }
            catch (Exception exception)
            {
                var properties1 = new Properties();
                properties1.Add("Exception ", exception.StackTrace);
                properties1.Add("Exception Message ", exception.Message);
                properties1.Add("Exception Class ", "Pain");
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", properties1);
                throw exception;
            }
        }
        

        /// <summary>
        /// The save handler passes the work to CallServiceSaveData and ignores sender and e. Its
        /// result depends on the fields the mood handlers have written before it runs.
        /// </summary>
        private void ClickedSave(object sender, EventArgs e)
        {
            try { 
                  // Any exception raised by CallServiceSaveData is caught below and reported with
                  // the same properties as the mood handlers.
                  CallServiceSaveData();
            } catch (Exception exception)
            {
                var properties1 = new Properties();
                properties1.Add("Exception ", exception.StackTrace);
                properties1.Add("Exception Message ", exception.Message);
                properties1.Add("Exception Class ", "Pain");
                // Unlike the mood handlers, there is no rethrow after tracking. Control returns
                // normally, so whatever raised the save sees no error, and the page and fields
                // stay as the failed call left them.
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", properties1);
            }
        }

    }
}
