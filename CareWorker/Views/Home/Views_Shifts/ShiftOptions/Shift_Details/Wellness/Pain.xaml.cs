/*
 * Records a rating for each of fourteen body areas on a shift's pain page, with each area shown as
 * one row of five face images. Each tap handler writes its row's rating string into one of the
 * shared str fields, then switches the five image sources so that only the tapped face shows its
 * plain image and the other four show their "_first" image. Smile handlers store "Rad", good
 * handlers AppResources.lbl_Good and meh handlers AppResources.lbl_Meh, and a later tap on the
 * same row overwrites the earlier value. The constructor stores the shift index, builds the XAML
 * elements, takes the shared DBConnection and starts CallServicegetPain. Every handler reports a
 * caught exception to Segment analytics; the smile handlers then stop it there, while the good and
 * meh handlers throw it again.
 */
using System;
using CareWorker.LocalDB;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CareWorker.Views.Home.Views_Shifts.ShiftOptions.Shift_Details.Wellness
{
    public partial class Pain : ContentPage
    {
        /// <summary>
        /// Position of this shift in Shift_Summaries.shiftDetails_List; the load and the save
        /// index that list with it.
        /// </summary>
        int indexValue;
        /// <summary>
        /// Shared database manager taken from DBConnection.DefaultManager in the constructor; none
        /// of the tap handlers below read or write it, so a tap changes only the str fields and the
        /// images.
        /// </summary>
        DBConnection dbOffline;
        /// <summary>
        /// The rating of each body area (rows 1 to 14), set by the face handlers and sent on save.
        /// They start empty, as on the sibling pages.
        /// </summary>
        string strShoulderRight = "", strShoulderLeft = "", strElbowRight = "", strElbowLeft = "", strChest = "",
            strHandRight = "", strHandLeft = "", strKneeRight = "", strKneeLeft = "", strFootRight = "", strFootLeft = "",
            strBack = "", strHipsRight = "", strHipsLeft = "";

        /// <summary>
        /// Callers must pass a position that exists in Shift_Summaries.shiftDetails_List, because
        /// the constructor stores indexValue as given without checking it against the list.
        /// </summary>
        public Pain(int indexValue)
        {
            this.indexValue = indexValue;
            // InitializeComponent creates the named XAML elements, including all the icon_*_mood
            // images the handlers assign; if it had not run, those fields would be null and the
            // first tap would throw a NullReferenceException into the handler's catch.
            InitializeComponent();
            // Assigned before CallServicegetPain is started on the next line, so the field is
            // already set by the time that call begins.
            dbOffline = DBConnection.DefaultManager;
            // Not awaited, like the sibling pages: the page shows while the saved ratings load.
            CallServicegetPain();
        }

        /// <summary>
        /// Smile handler for row 1, stored in strShoulderRight.
        /// </summary>
        private void MoodSmile1(object sender, System.EventArgs args)
        {
            // The whole body sits in one try, so a failure while switching images is reported to
            // Segment instead of leaving the handler.
            try
            {
                // The field is written before any image, so if an image assignment throws,
                // strShoulderRight already holds "Rad" while row 1's faces may be only partly
                // switched.
                strShoulderRight = "Rad";
                // The tapped face gets the plain file name and every other face its "_first" name.
                // Example: after MoodGood1 the row shows good.png, and a tap here moves it to
                // smile.png and good_first.png.
                icon_smile_mood1.Source = "smile.png";
                icon_good_mood1.Source = "good_first.png";
                icon_meh_mood1.Source = "meh_first.png";
                icon_bad_mood1.Source = "Bad_first.png";
                icon_awful_mood1.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                // The report carries the stack trace, the message and the fixed class name "Pain",
                // sent under the id held in Settings.EmployeUUID; the property keys go out exactly
                // as written, trailing spaces included.
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                {
                    { "Exception " , ex.StackTrace},
                    { "Exception Message ", ex.Message},
                    { "Exception Class ", "Pain" }
                });
                // No rethrow follows: the smile handlers end the exception here after logging it,
                // so the page stays on screen with whatever state the try reached.
                ex.GetBaseException();
            }
        }

        /// <summary>
        /// Smile handler for row 2, stored in strShoulderLeft.
        /// </summary>
        private void MoodSmile2(object sender, System.EventArgs args)
        {
            try
            {
                // Overwrites whatever MoodGood2 or MoodMeh2 stored earlier, so the last face
                // tapped in row 2 is the one kept; a row nobody taps keeps the empty string from
                // the field initializer.
                strShoulderLeft = "Rad";
                icon_smile_mood2.Source = "smile.png";
                icon_good_mood2.Source = "good_first.png";
                icon_meh_mood2.Source = "meh_first.png";
                icon_bad_mood2.Source = "Bad_first.png";
                icon_awful_mood2.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                // Reported the same way as in the other handlers, under Settings.EmployeUUID; the
                // event name "Exception" is shared by all of them, so only the "Exception Class"
                // value and the stack trace tell this page and handler apart.
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                {
                    { "Exception " , ex.StackTrace},
                    { "Exception Message ", ex.Message},
                    { "Exception Class ", "Pain" }
                });
                ex.GetBaseException();
            }
        }

        /// <summary>
        /// Smile handler for row 3, stored in strElbowRight.
        /// </summary>
        private void MoodSmile3(object sender, System.EventArgs args)
        {
            try
            {
                // Example: MoodMeh3 followed by MoodSmile3 leaves strElbowRight at "Rad", and row
                // 3 shows smile.png next to good_first.png, meh_first.png, Bad_first.png and
                // awful_first.png.
                strElbowRight = "Rad";
                icon_smile_mood3.Source = "smile.png";
                icon_good_mood3.Source = "good_first.png";
                icon_meh_mood3.Source = "meh_first.png";
                icon_bad_mood3.Source = "Bad_first.png";
                icon_awful_mood3.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                {
                    { "Exception " , ex.StackTrace},
                    { "Exception Message ", ex.Message},
                    { "Exception Class ", "Pain" }
                });
                ex.GetBaseException();
            }
        }

        /// <summary>
        /// Smile handler for row 4, stored in strElbowLeft.
        /// </summary>
        private void MoodSmile4(object sender, System.EventArgs args)
        {
            try
            {
                // Only row 4's five images change here; rows share no image fields, so a tap never
                // disturbs another area's choice.
                strElbowLeft = "Rad";
                icon_smile_mood4.Source = "smile.png";
                icon_good_mood4.Source = "good_first.png";
                icon_meh_mood4.Source = "meh_first.png";
                icon_bad_mood4.Source = "Bad_first.png";
                icon_awful_mood4.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                {
                    { "Exception " , ex.StackTrace},
                    { "Exception Message ", ex.Message},
                    { "Exception Class ", "Pain" }
                });
                ex.GetBaseException();
            }
        }

        /// <summary>
        /// Smile handler for row 5, stored in strChest.
        /// </summary>
        private void MoodSmile5(object sender, System.EventArgs args)
        {
            try
            {
                // The field and all five images must use the same row number; pairing strChest
                // with images from another row would show the chest's choice on a different area.
                strChest = "Rad";
                icon_smile_mood5.Source = "smile.png";
                icon_good_mood5.Source = "good_first.png";
                icon_meh_mood5.Source = "meh_first.png";
                icon_bad_mood5.Source = "Bad_first.png";
                icon_awful_mood5.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                {
                    { "Exception " , ex.StackTrace},
                    { "Exception Message ", ex.Message},
                    { "Exception Class ", "Pain" }
                });
                ex.GetBaseException();
            }
        }

        /// <summary>
        /// Smile handler for row 6, stored in strHandRight.
        /// </summary>
        private void MoodSmile6(object sender, System.EventArgs args)
        {
            try
            {
                // Row 6 follows the same order as the other rows: value first, then the selected
                // image, then the four unselected images.
                strHandRight = "Rad";
                icon_smile_mood6.Source = "smile.png";
                icon_good_mood6.Source = "good_first.png";
                icon_meh_mood6.Source = "meh_first.png";
                icon_bad_mood6.Source = "Bad_first.png";
                icon_awful_mood6.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                {
                    { "Exception " , ex.StackTrace},
                    { "Exception Message ", ex.Message},
                    { "Exception Class ", "Pain" }
                });
                ex.GetBaseException();
            }
        }

        /// <summary>
        /// Smile handler for row 7, stored in strHandLeft.
        /// </summary>
        private void MoodSmile7(object sender, System.EventArgs args)
        {
            try
            {
                // Tapping the smile face again on row 7 just writes the same "Rad" and the same
                // images, so repeated taps leave the row unchanged.
                strHandLeft = "Rad";
                icon_smile_mood7.Source = "smile.png";
                icon_good_mood7.Source = "good_first.png";
                icon_meh_mood7.Source = "meh_first.png";
                icon_bad_mood7.Source = "Bad_first.png";
                icon_awful_mood7.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                {
                    { "Exception " , ex.StackTrace},
                    { "Exception Message ", ex.Message},
                    { "Exception Class ", "Pain" }
                });
                ex.GetBaseException();
            }
        }

        /// <summary>
        /// Smile handler for row 8, stored in strKneeRight.
        /// </summary>
        private void MoodSmile8(object sender, System.EventArgs args)
        {
            try
            {
                // Row 8 switches to the smile face whichever face was showing before, because all
                // four other images are reset here, not just the one that was lit.
                strKneeRight = "Rad";
                icon_smile_mood8.Source = "smile.png";
                icon_good_mood8.Source = "good_first.png";
                icon_meh_mood8.Source = "meh_first.png";
                icon_bad_mood8.Source = "Bad_first.png";
                icon_awful_mood8.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                {
                    { "Exception " , ex.StackTrace},
                    { "Exception Message ", ex.Message},
                    { "Exception Class ", "Pain" }
                });
                ex.GetBaseException();
            }
        }

        /// <summary>
        /// Smile handler for row 9, stored in strKneeLeft.
        /// </summary>
        private void MoodSmile9(object sender, System.EventArgs args)
        {
            try
            {
                // The smile face for row 9 writes strKneeLeft, the left member of the knee pair;
                // row 8 holds the right.
                strKneeLeft = "Rad";
                icon_smile_mood9.Source = "smile.png";
                icon_good_mood9.Source = "good_first.png";
                icon_meh_mood9.Source = "meh_first.png";
                icon_bad_mood9.Source = "Bad_first.png";
                icon_awful_mood9.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                {
                    { "Exception " , ex.StackTrace},
                    { "Exception Message ", ex.Message},
                    { "Exception Class ", "Pain" }
                });
                ex.GetBaseException();
            }
        }


        /// <summary>
        /// Smile handler for row 10: stores the rating in strFootRight and lights icon_smile_mood10
        /// while dimming the other four faces of that row.
        /// </summary>
        private void MoodSmile10(object sender, System.EventArgs args)
        {
            try
            {
                // The stored value is the fixed word "Rad" that the loader compares.
                strFootRight = "Rad";
                icon_smile_mood10.Source = "smile.png";
                icon_good_mood10.Source = "good_first.png";
                icon_meh_mood10.Source = "meh_first.png";
                icon_bad_mood10.Source = "Bad_first.png";
                icon_awful_mood10.Source = "awful_first.png";

               }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
       {
              { "Exception " , ex.StackTrace},
              { "Exception Message ", ex.Message},
              { "Exception Class ", "Pain" }
             });
                ex.GetBaseException();

             }
        }


        /// <summary>
        /// Smile handler for row 11, writing strFootLeft; like the other smile handlers, it logs a
        /// failure and does not rethrow it.
        /// </summary>
        private void MoodSmile11(object sender, System.EventArgs args)
        {
            try
            {

                strFootLeft = "Rad";
                icon_smile_mood11.Source = "smile.png";
                icon_good_mood11.Source = "good_first.png";
                icon_meh_mood11.Source = "meh_first.png";
                icon_bad_mood11.Source = "Bad_first.png";
                icon_awful_mood11.Source = "awful_first.png";
  


            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
       {
              { "Exception " , ex.StackTrace},
              { "Exception Message ", ex.Message},
              { "Exception Class ", "Pain" }
             });
                ex.GetBaseException();


            }
        }


        /// <summary>
        /// Smile handler for row 12, the single back row, writing strBack; its images are the
        /// icon_*_mood12 set.
        /// </summary>
        private void MoodSmile12(object sender, System.EventArgs args)
        {
            try
            {
                strBack = "Rad";
                icon_smile_mood12.Source = "smile.png";
                icon_good_mood12.Source = "good_first.png";
                icon_meh_mood12.Source = "meh_first.png";
                icon_bad_mood12.Source = "Bad_first.png";
                icon_awful_mood12.Source = "awful_first.png";

               }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
       {
              { "Exception " , ex.StackTrace},
              { "Exception Message ", ex.Message},
              { "Exception Class ", "Pain" }
             });
                ex.GetBaseException();


            }

        }

        /// <summary>
        /// Smile handler for row 13, writing strHipsRight before switching the five icon_*_mood13
        /// images.
        /// </summary>
        private void MoodSmile13(object sender, System.EventArgs args)
        {
            try
            {
                strHipsRight = "Rad";

                icon_smile_mood13.Source = "smile.png";
                icon_good_mood13.Source = "good_first.png";
                icon_meh_mood13.Source = "meh_first.png";
                icon_bad_mood13.Source = "Bad_first.png";
                icon_awful_mood13.Source = "awful_first.png";

               }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
       {
              { "Exception " , ex.StackTrace},
              { "Exception Message ", ex.Message},
              { "Exception Class ", "Pain" }
             });
                ex.GetBaseException();


            }
        }
        /// <summary>
        /// Smile handler for row 14, the last row, writing strHipsLeft; strHipsRight on row 13 is
        /// its pair.
        /// </summary>
        private void MoodSmile14(object sender, System.EventArgs args)
        {
            try
            {
                strHipsLeft = "Rad";
                icon_smile_mood14.Source = "smile.png";
                icon_good_mood14.Source = "good_first.png";
                icon_meh_mood14.Source = "meh_first.png";
                icon_bad_mood14.Source = "Bad_first.png";
                icon_awful_mood14.Source = "awful_first.png";

            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
       {
              { "Exception " , ex.StackTrace},
              { "Exception Message ", ex.Message},
              { "Exception Class ", "Pain" }
             });
                ex.GetBaseException();

            }


        }


        /// <summary>
        /// Good handler for row 1, strShoulderRight: the reverse of MoodSmile1, it lights good.png
        /// and returns the smile face to smile_first.png.
        /// </summary>
        private void MoodGood1(object sender, System.EventArgs args)
        {
            try
            {
                // Storing lbl_Good rather than "Rad" is the only thing that tells this rating
                // apart from the smile rating for the same row.
                strShoulderRight = CareWorker.Resources.AppResources.lbl_Good;
                // The meh, bad and awful images are set to their "_first" names whether or not
                // they were already showing them, so the row ends in one lit face from any
                // starting state.
                icon_good_mood1.Source = "good.png";
                icon_smile_mood1.Source = "smile_first.png";
                icon_meh_mood1.Source = "meh_first.png";
                icon_bad_mood1.Source = "Bad_first.png";
                icon_awful_mood1.Source = "awful_first.png";


            }
            catch (Exception ex)
            {
                // Logged with the same properties as in the smile handlers before the rethrow
                // below.
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
       {
              { "Exception " , ex.StackTrace},
              { "Exception Message ", ex.Message},
              { "Exception Class ", "Pain" }
             });
                // Unlike the smile handlers, the good and meh handlers rethrow after logging, so
                // the exception leaves the handler and goes on to the code that raised the tap
                // event.
                throw ex;

            }

        }


        /// <summary>
        /// Good handler for row 2, strShoulderLeft; row 1 keeps its own value, so the two shoulders
        /// can carry different ratings.
        /// </summary>
        private void MoodGood2(object sender, System.EventArgs args)
        {
            try
            {
                // AppResources.lbl_Good is read at tap time, so the stored text is the resource
                // string for the culture in effect at that moment.
                strShoulderLeft = CareWorker.Resources.AppResources.lbl_Good;

                icon_good_mood2.Source = "good.png";
                icon_smile_mood2.Source = "smile_first.png";
                icon_meh_mood2.Source = "meh_first.png";
                icon_bad_mood2.Source = "Bad_first.png";
                icon_awful_mood2.Source = "awful_first.png";
               }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
       {
              { "Exception " , ex.StackTrace},
              { "Exception Message ", ex.Message},
              { "Exception Class ", "Pain" }
             });
                throw ex;

            }

        }


        /// <summary>
        /// Good handler for row 3, strElbowRight. Example: MoodSmile3 then MoodGood3 leaves the
        /// field at lbl_Good, with good.png lit and smile_first.png back on the smile face.
        /// </summary>
        private void MoodGood3(object sender, System.EventArgs args)
        {
            try
            {
                strElbowRight = CareWorker.Resources.AppResources.lbl_Good;

                icon_good_mood3.Source = "good.png";
                icon_smile_mood3.Source = "smile_first.png";
                icon_meh_mood3.Source = "meh_first.png";
                icon_bad_mood3.Source = "Bad_first.png";
                icon_awful_mood3.Source = "awful_first.png";

            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
       {
              { "Exception " , ex.StackTrace},
              { "Exception Message ", ex.Message},
              { "Exception Class ", "Pain" }
             });
                throw ex;

            }

        }


        /// <summary>
        /// Good handler for row 4, strElbowLeft; if an image assignment throws, the field has
        /// already changed and the exception is rethrown after logging.
        /// </summary>
        private void MoodGood4(object sender, System.EventArgs args)
        {
            try
            {
                strElbowLeft = CareWorker.Resources.AppResources.lbl_Good;
                icon_good_mood4.Source = "good.png";
                icon_smile_mood4.Source = "smile_first.png";
                icon_meh_mood4.Source = "meh_first.png";
                icon_bad_mood4.Source = "Bad_first.png";
                icon_awful_mood4.Source = "awful_first.png";

            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
       {
              { "Exception " , ex.StackTrace},
              { "Exception Message ", ex.Message},
              { "Exception Class ", "Pain" }
             });
                throw ex;

            }

        }


        /// <summary>
        /// Good handler for row 5, strChest, switching the icon_*_mood5 images so that good.png is
        /// the only plain image in the row.
        /// </summary>
        private void MoodGood5(object sender, System.EventArgs args)
        {
            try
            {
                strChest = CareWorker.Resources.AppResources.lbl_Good;

                icon_good_mood5.Source = "good.png";
                icon_smile_mood5.Source = "smile_first.png";
                icon_meh_mood5.Source = "meh_first.png";
                icon_bad_mood5.Source = "Bad_first.png";
                icon_awful_mood5.Source = "awful_first.png";

            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
       {
              { "Exception " , ex.StackTrace},
              { "Exception Message ", ex.Message},
              { "Exception Class ", "Pain" }
             });
                throw ex;

            }

        }

        /// <summary>
        /// Good handler for row 6, strHandRight; the smile image goes back to smile_first.png,
        /// which is the smile face's unselected name in every handler here.
        /// </summary>
        private void MoodGood6(object sender, System.EventArgs args)
        {
            try
            {
                strHandRight = CareWorker.Resources.AppResources.lbl_Good;
                icon_good_mood6.Source = "good.png";
                icon_smile_mood6.Source = "smile_first.png";
                icon_meh_mood6.Source = "meh_first.png";
                icon_bad_mood6.Source = "Bad_first.png";
                icon_awful_mood6.Source = "awful_first.png";

            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
       {
              { "Exception " , ex.StackTrace},
              { "Exception Message ", ex.Message},
              { "Exception Class ", "Pain" }
             });
                throw ex;

            }

        }

        /// <summary>
        /// Good handler for row 7, strHandLeft; a later smile tap on row 7 replaces lbl_Good with
        /// "Rad" again.
        /// </summary>
        private void MoodGood7(object sender, System.EventArgs args)
        {
            try
            {
                strHandLeft = CareWorker.Resources.AppResources.lbl_Good;

                icon_good_mood7.Source = "good.png";
                icon_smile_mood7.Source = "smile_first.png";
                icon_meh_mood7.Source = "meh_first.png";
                icon_bad_mood7.Source = "Bad_first.png";
                icon_awful_mood7.Source = "awful_first.png";

            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
       {
              { "Exception " , ex.StackTrace},
              { "Exception Message ", ex.Message},
              { "Exception Class ", "Pain" }
             });
                throw ex;

            }

        }

        /// <summary>
        /// Good handler for row 8, strKneeRight, following the same order: value, then the lit good
        /// image, then the four dimmed faces.
        /// </summary>
        private void MoodGood8(object sender, System.EventArgs args)
        {
            try
            {
                strKneeRight = CareWorker.Resources.AppResources.lbl_Good;
                icon_good_mood8.Source = "good.png";
                icon_smile_mood8.Source = "smile_first.png";
                icon_meh_mood8.Source = "meh_first.png";
                icon_bad_mood8.Source = "Bad_first.png";
                icon_awful_mood8.Source = "awful_first.png";

            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
       {
              { "Exception " , ex.StackTrace},
              { "Exception Message ", ex.Message},
              { "Exception Class ", "Pain" }
             });
                throw ex;

            }

        }


        /// <summary>
        /// Good handler for row 9, strKneeLeft; only the icon_*_mood9 images change.
        /// </summary>
        private void MoodGood9(object sender, System.EventArgs args)
        {
            try
            {
                strKneeLeft = CareWorker.Resources.AppResources.lbl_Good;
                icon_good_mood9.Source = "good.png";
                icon_smile_mood9.Source = "smile_first.png";
                icon_meh_mood9.Source = "meh_first.png";
                icon_bad_mood9.Source = "Bad_first.png";
                icon_awful_mood9.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
       {
              { "Exception " , ex.StackTrace},
              { "Exception Message ", ex.Message},
              { "Exception Class ", "Pain" }
             });
                throw ex;

            }
        }


        /// <summary>
        /// Good handler for row 10, strFootRight; this row's smile handler stores "Rad", so the two
        /// choices stay different values in the field.
        /// </summary>
        private void MoodGood10(object sender, System.EventArgs args)
        {
            try
            {
                strFootRight = CareWorker.Resources.AppResources.lbl_Good;

                icon_good_mood10.Source = "good.png";
                icon_smile_mood10.Source = "smile_first.png";
                icon_meh_mood10.Source = "meh_first.png";
                icon_bad_mood10.Source = "Bad_first.png";
                icon_awful_mood10.Source = "awful_first.png";

            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
       {
              { "Exception " , ex.StackTrace},
              { "Exception Message ", ex.Message},
              { "Exception Class ", "Pain" }
             });
                throw ex;

            }
        }

        /// <summary>
        /// Good handler for row 11, strFootLeft; repeated taps write the same value and images, so
        /// they change nothing further.
        /// </summary>
        private void MoodGood11(object sender, System.EventArgs args)
        {
            try
            {

                strFootLeft = CareWorker.Resources.AppResources.lbl_Good;
                icon_good_mood11.Source = "good.png";
                icon_smile_mood11.Source = "smile_first.png";
                icon_meh_mood11.Source = "meh_first.png";
                icon_bad_mood11.Source = "Bad_first.png";
                icon_awful_mood11.Source = "awful_first.png";
           

            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
       {
              { "Exception " , ex.StackTrace},
              { "Exception Message ", ex.Message},
              { "Exception Class ", "Pain" }
             });
                throw ex;

            }
        }

        /// <summary>
        /// Good handler for row 12, strBack, lighting icon_good_mood12 and dimming the other four
        /// row-12 faces.
        /// </summary>
        private void MoodGood12(object sender, System.EventArgs args)
        {
            try
            {
                strBack = CareWorker.Resources.AppResources.lbl_Good;

                icon_good_mood12.Source = "good.png";
                icon_smile_mood12.Source = "smile_first.png";
                icon_meh_mood12.Source = "meh_first.png";
                icon_bad_mood12.Source = "Bad_first.png";
                icon_awful_mood12.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
       {
              { "Exception " , ex.StackTrace},
              { "Exception Message ", ex.Message},
              { "Exception Class ", "Pain" }
             });
                throw ex;

            }
        }


        /// <summary>
        /// Good handler for row 13, strHipsRight; like every good handler, it rethrows after
        /// reporting to Segment.
        /// </summary>
        private void MoodGood13(object sender, System.EventArgs args)
        {
            try
            {
                strHipsRight = CareWorker.Resources.AppResources.lbl_Good;
                icon_good_mood13.Source = "good.png";
                icon_smile_mood13.Source = "smile_first.png";
                icon_meh_mood13.Source = "meh_first.png";
                icon_bad_mood13.Source = "Bad_first.png";
                icon_awful_mood13.Source = "awful_first.png";


            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
       {
              { "Exception " , ex.StackTrace},
              { "Exception Message ", ex.Message},
              { "Exception Class ", "Pain" }
             });
                throw ex;

            }

        }

        /// <summary>
        /// Good handler for row 14, strHipsLeft, the last body area on the page.
        /// </summary>
        private void MoodGood14(object sender, System.EventArgs args)
        {
            try
            {
                strHipsLeft = CareWorker.Resources.AppResources.lbl_Good;
                icon_good_mood14.Source = "good.png";
                icon_smile_mood14.Source = "smile_first.png";
                icon_meh_mood14.Source = "meh_first.png";
                icon_bad_mood14.Source = "Bad_first.png";
                icon_awful_mood14.Source = "awful_first.png";


            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
       {
              { "Exception " , ex.StackTrace},
              { "Exception Message ", ex.Message},
              { "Exception Class ", "Pain" }
             });
                throw ex;

            }


        }

        /// <summary>
        /// Meh handler for row 1, strShoulderRight: stores AppResources.lbl_Meh, lights meh.png and
        /// sets the smile and good faces back to their "_first" names.
        /// </summary>
        private void MoodMeh1(object sender, System.EventArgs args)
        {
            try
            {
                // The meh rating is a resource string like lbl_Good, so whatever reads the field
                // tells good and meh apart only by these two resource values differing.
                strShoulderRight = CareWorker.Resources.AppResources.lbl_Meh;
                icon_meh_mood1.Source = "meh.png";
                icon_smile_mood1.Source = "smile_first.png";
                icon_good_mood1.Source = "good_first.png";
                icon_bad_mood1.Source = "Bad_first.png";
                icon_awful_mood1.Source = "awful_first.png";

            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
       {
              { "Exception " , ex.StackTrace},
              { "Exception Message ", ex.Message},
              { "Exception Class ", "Pain" }
             });
                // Rethrown after logging, as in the good handlers, so a failure in this handler
                // does not stay inside it.
                throw ex;

            }

        }


        /// <summary>
        /// Meh handler for row 2, strShoulderLeft. Example: MoodGood2 then MoodMeh2 leaves the
        /// field at lbl_Meh, with meh.png lit and good_first.png back on the good face.
        /// </summary>
        private void MoodMeh2(object sender, System.EventArgs args)
        {
            try
            {
                strShoulderLeft = CareWorker.Resources.AppResources.lbl_Meh;
                icon_meh_mood2.Source = "meh.png";
                icon_smile_mood2.Source = "smile_first.png";
                icon_good_mood2.Source = "good_first.png";
                icon_bad_mood2.Source = "Bad_first.png";
                icon_awful_mood2.Source = "awful_first.png";



            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
       {
              { "Exception " , ex.StackTrace},
              { "Exception Message ", ex.Message},
              { "Exception Class ", "Pain" }
             });
                throw ex;

            }

        }


        /// <summary>
        /// Meh handler for row 3, strElbowRight; only the icon_*_mood3 images change, and the field
        /// is written before them.
        /// </summary>
        private void MoodMeh3(object sender, System.EventArgs args)
        {
            try
            {
                strElbowRight = CareWorker.Resources.AppResources.lbl_Meh;
                icon_meh_mood3.Source = "meh.png";
                icon_smile_mood3.Source = "smile_first.png";
                icon_good_mood3.Source = "good_first.png";
                icon_bad_mood3.Source = "Bad_first.png";
                icon_awful_mood3.Source = "awful_first.png";



            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
       {
              { "Exception " , ex.StackTrace},
              { "Exception Message ", ex.Message},
              { "Exception Class ", "Pain" }
             });
                throw ex;

            }
        }


        /// <summary>
        /// Meh handler for row 4, strElbowLeft, overwriting any earlier smile or good value stored
        /// for that row.
        /// </summary>
        private void MoodMeh4(object sender, System.EventArgs args)
        {
            try
            {
                strElbowLeft = CareWorker.Resources.AppResources.lbl_Meh;
                icon_meh_mood4.Source = "meh.png";
                icon_smile_mood4.Source = "smile_first.png";
                icon_good_mood4.Source = "good_first.png";
                icon_bad_mood4.Source = "Bad_first.png";
                icon_awful_mood4.Source = "awful_first.png";



            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
       {
              { "Exception " , ex.StackTrace},
              { "Exception Message ", ex.Message},
              { "Exception Class ", "Pain" }
             });
                throw ex;

            }

        }


        /// <summary>
        /// Meh handler for row 5, strChest; after it runs, meh.png is the only plain image in row
        /// 5.
        /// </summary>
        private void MoodMeh5(object sender, System.EventArgs args)
        {
            try
            {
                strChest = CareWorker.Resources.AppResources.lbl_Meh;
                icon_meh_mood5.Source = "meh.png";
                icon_smile_mood5.Source = "smile_first.png";
                icon_good_mood5.Source = "good_first.png";
                icon_bad_mood5.Source = "Bad_first.png";
                icon_awful_mood5.Source = "awful_first.png";



            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
       {
              { "Exception " , ex.StackTrace},
              { "Exception Message ", ex.Message},
              { "Exception Class ", "Pain" }
             });
                throw ex;

            }

        }

        /// <summary>
        /// Meh handler for row 6, strHandRight, the last meh handler in this class; like the
        /// others, it logs and rethrows on failure.
        /// </summary>
        private void MoodMeh6(object sender, System.EventArgs args)
        {
            try
            {
                strHandRight = CareWorker.Resources.AppResources.lbl_Meh;
                icon_meh_mood6.Source = "meh.png";
                icon_smile_mood6.Source = "smile_first.png";
                icon_good_mood6.Source = "good_first.png";
                icon_bad_mood6.Source = "Bad_first.png";
                icon_awful_mood6.Source = "awful_first.png";


            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
       {
              { "Exception " , ex.StackTrace},
              { "Exception Message ", ex.Message},
              { "Exception Class ", "Pain" }
             });
                throw ex;

            }

        }

    }
}
