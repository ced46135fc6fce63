/*
 * Stores a pain rating for one body area on the Pain page and updates that area's row of face
 * icons to match. Each handler has one rating (meh, bad or awful) and one numbered row. It writes
 * that rating's AppResources label into the row's body-area string field, shows the chosen face
 * with its plain image and resets the other four faces to their "_first" images. Rows pair with
 * fields by number, for example row 5 with strChest and row 12 with strBack. Handlers for one row
 * overwrite the same field and icons, so the latest call in a row sets both what is stored and
 * what is shown.
 */
using System;
using System.Diagnostics;
using CareWorker.Utils;
using Syncfusion.SfSchedule.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CareWorker.Views.Home.Views_Shifts.ShiftOptions.Shift_Details.Wellness
{
    public partial class Pain: ContentPage
    {
        /// <summary>
        /// Meh rating for row 7, stored in strHandLeft. Neither sender nor args is read, so the
        /// result is the same whichever control raises the event.
        /// </summary>
        void MoodMeh7(object sender, EventArgs args)
        {
            try
            {
                // The stored value is the lbl_Meh resource string, not an image name, so any code
                // that reads strHandLeft later gets label text.
                strHandLeft = CareWorker.Resources.AppResources.lbl_Meh;
                // Only the chosen face gets its plain file name. The smile, good, bad and awful
                // faces get their "_first" variants, so after this call the meh face is the only
                // one of the five not showing a "_first" image.
                icon_meh_mood7.Source = "meh.png";
                icon_smile_mood7.Source = "smile_first.png";
                icon_good_mood7.Source = "good_first.png";
                icon_bad_mood7.Source = "Bad_first.png";
                icon_awful_mood7.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                // Reports the failure before passing it on. The stack trace, the message and
                // this.GetType().Name (the runtime class name) are sent under the "Exception"
                // event for Settings.EmployeUUID. Each property key ends with a space, so any
                // query on these properties must include that space.
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ",ex.StackTrace},{"Exception Message ", ex.Message},{ "Exception Class ",this.GetType().Name},

                });
                // Rethrowing sends the exception back to whatever raised the event, so the
                // analytics call records the failure without hiding it.
                throw ex;
            }

        }
        /// <summary>
        /// Meh rating for row 8, stored in strKneeRight. Example: after MoodBad8, strKneeRight
        /// holds lbl_Bad and icon_bad_mood8 shows "Bad.png". This call replaces the label with
        /// lbl_Meh and sets the bad face back to "Bad_first.png".
        /// </summary>
        void MoodMeh8(object sender, EventArgs args)
        {
            try
            {
                strKneeRight = CareWorker.Resources.AppResources.lbl_Meh;
                icon_meh_mood8.Source = "meh.png";
                icon_smile_mood8.Source = "smile_first.png";
                icon_good_mood8.Source = "good_first.png";
                icon_bad_mood8.Source = "Bad_first.png";
                icon_awful_mood8.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ",ex.StackTrace},{"Exception Message ", ex.Message},{ "Exception Class ",this.GetType().Name},

                });
                throw ex;
            }

        }
        /// <summary>
        /// Meh rating for row 9, stored in strKneeLeft. The field is written before the icons, so
        /// if an icon assignment throws, the label has already changed while later icons in the row
        /// keep their old images.
        /// </summary>
        void MoodMeh9(object sender, EventArgs args)
        {
            try
            {
                strKneeLeft = CareWorker.Resources.AppResources.lbl_Meh;
                icon_meh_mood9.Source = "meh.png";
                icon_smile_mood9.Source = "smile_first.png";
                icon_good_mood9.Source = "good_first.png";
                icon_bad_mood9.Source = "Bad_first.png";
                icon_awful_mood9.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ",ex.StackTrace},{"Exception Message ", ex.Message},{ "Exception Class ",this.GetType().Name},

                });
                throw ex;
            }
        }
        /// <summary>
        /// Meh rating for row 10, stored in strFootRight. A later MoodBad10 call in the same row
        /// replaces both this label and the highlighted face.
        /// </summary>
        void MoodMeh10(object sender, EventArgs args)
        {
            try
            {
                strFootRight = CareWorker.Resources.AppResources.lbl_Meh;
                icon_meh_mood10.Source = "meh.png";
                icon_smile_mood10.Source = "smile_first.png";
                icon_good_mood10.Source = "good_first.png";
                icon_bad_mood10.Source = "Bad_first.png";
                icon_awful_mood10.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ",ex.StackTrace},{"Exception Message ", ex.Message},{ "Exception Class ",this.GetType().Name},

                });
                throw ex;
            }
        }
        /// <summary>
        /// Meh rating for row 11, stored in strFootLeft. Like every handler here, it sets all five
        /// faces in its row, not just the chosen one, so no earlier highlight in the row remains.
        /// </summary>
        void MoodMeh11(object sender, EventArgs args)
        {
            try
            {
                strFootLeft = CareWorker.Resources.AppResources.lbl_Meh;
                icon_meh_mood11.Source = "meh.png";
                icon_smile_mood11.Source = "smile_first.png";
                icon_good_mood11.Source = "good_first.png";
                icon_bad_mood11.Source = "Bad_first.png";
                icon_awful_mood11.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ",ex.StackTrace},{"Exception Message ", ex.Message},{ "Exception Class ",this.GetType().Name},

                });
                throw ex;
            }
        }
        /// <summary>
        /// Meh rating for row 12, stored in strBack. Rows 12 and 5 (strChest) are the only rows
        /// here whose field has no right and left pair.
        /// </summary>
        void MoodMeh12(object sender, EventArgs args)
        {
            try
            {
                strBack = CareWorker.Resources.AppResources.lbl_Meh;
                icon_meh_mood12.Source = "meh.png";
                icon_smile_mood12.Source = "smile_first.png";
                icon_good_mood12.Source = "good_first.png";
                icon_bad_mood12.Source = "Bad_first.png";
                icon_awful_mood12.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ",ex.StackTrace},{"Exception Message ", ex.Message},{ "Exception Class ",this.GetType().Name},

                });
                throw ex;
            }
        }
        /// <summary>
        /// Meh rating for row 13, stored in strHipsRight, with the same five icon updates on the
        /// row 13 controls.
        /// </summary>
        void MoodMeh13(object sender, EventArgs args)
        {
            try
            {
                strHipsRight = CareWorker.Resources.AppResources.lbl_Meh;
                icon_meh_mood13.Source = "meh.png";
                icon_smile_mood13.Source = "smile_first.png";
                icon_good_mood13.Source = "good_first.png";
                icon_bad_mood13.Source = "Bad_first.png";
                icon_awful_mood13.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ",ex.StackTrace},{"Exception Message ", ex.Message},{ "Exception Class ",this.GetType().Name},

                });
                throw ex;
            }
        }
        /// <summary>
        /// Meh rating for row 14, stored in strHipsLeft. Row 14 is the highest row number used by
        /// these handlers.
        /// </summary>
        void MoodMeh14(object sender, EventArgs args)
        {
            try
            {
                strHipsLeft = CareWorker.Resources.AppResources.lbl_Meh;
                icon_meh_mood14.Source = "meh.png";
                icon_smile_mood14.Source = "smile_first.png";
                icon_good_mood14.Source = "good_first.png";
                icon_bad_mood14.Source = "Bad_first.png";
                icon_awful_mood14.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ",ex.StackTrace},{"Exception Message ", ex.Message},{ "Exception Class ",this.GetType().Name},

                });
                throw ex;
            }
        }
        /// <summary>
        /// Bad rating for row 1, stored in strShoulderRight as lbl_Bad. The bad face's files start
        /// with a capital B ("Bad.png", "Bad_first.png"), unlike the lowercase names of the other
        /// faces, so any renamed asset must keep that exact spelling.
        /// </summary>
        void MoodBad1(object sender, EventArgs args)
        {
            try
            {
                strShoulderRight = CareWorker.Resources.AppResources.lbl_Bad;
                // The bad face gets its plain image and the meh face is reset to "meh_first.png",
                // the reverse of what the meh handlers do.
                icon_bad_mood1.Source = "Bad.png";
                icon_smile_mood1.Source = "smile_first.png";
                icon_good_mood1.Source = "good_first.png";
                icon_meh_mood1.Source = "meh_first.png";
                icon_awful_mood1.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                // Same report as in the meh handlers. The class name comes from the runtime type,
                // so a subclass of Pain would be reported under its own name.
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ",ex.StackTrace},{"Exception Message ", ex.Message},{ "Exception Class ",this.GetType().Name},

                });
                throw ex;
            }
        }
        /// <summary>
        /// Bad rating for row 2, stored in strShoulderLeft. Example: after MoodAwful2, this call
        /// replaces lbl_Awful with lbl_Bad and sets icon_awful_mood2 back to "awful_first.png".
        /// </summary>
        void MoodBad2(object sender, EventArgs args)
        {
            try
            {
                strShoulderLeft = CareWorker.Resources.AppResources.lbl_Bad;
                icon_bad_mood2.Source = "Bad.png";
                icon_smile_mood2.Source = "smile_first.png";
                icon_good_mood2.Source = "good_first.png";
                icon_meh_mood2.Source = "meh_first.png";
                icon_awful_mood2.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ",ex.StackTrace},{"Exception Message ", ex.Message},{ "Exception Class ",this.GetType().Name},

                });
                throw ex;
            }
        }
        /// <summary>
        /// Bad rating for row 3, stored in strElbowRight, updating the five row 3 face icons.
        /// </summary>
        void MoodBad3(object sender, EventArgs args)
        {
            try
            {
                strElbowRight = CareWorker.Resources.AppResources.lbl_Bad;
                icon_bad_mood3.Source = "Bad.png";
                icon_smile_mood3.Source = "smile_first.png";
                icon_good_mood3.Source = "good_first.png";
                icon_meh_mood3.Source = "meh_first.png";
                icon_awful_mood3.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ",ex.StackTrace},{"Exception Message ", ex.Message},{ "Exception Class ",this.GetType().Name},

                });
                throw ex;
            }
        }
        /// <summary>
        /// Bad rating for row 4, stored in strElbowLeft. Rows 3 and 4 are the right and left
        /// elbows.
        /// </summary>
        void MoodBad4(object sender, EventArgs args)
        {
            try
            {
                strElbowLeft = CareWorker.Resources.AppResources.lbl_Bad;
                icon_bad_mood4.Source = "Bad.png";
                icon_smile_mood4.Source = "smile_first.png";
                icon_good_mood4.Source = "good_first.png";
                icon_meh_mood4.Source = "meh_first.png";
                icon_awful_mood4.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ",ex.StackTrace},{"Exception Message ", ex.Message},{ "Exception Class ",this.GetType().Name},

                });
                throw ex;
            }
        }
        /// <summary>
        /// Bad rating for row 5, stored in strChest, one of two rows with a single unsided field.
        /// </summary>
        void MoodBad5(object sender, EventArgs args)
        {
            try
            {
                strChest = CareWorker.Resources.AppResources.lbl_Bad;
                icon_bad_mood5.Source = "Bad.png";
                icon_smile_mood5.Source = "smile_first.png";
                icon_good_mood5.Source = "good_first.png";
                icon_meh_mood5.Source = "meh_first.png";
                icon_awful_mood5.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ",ex.StackTrace},{"Exception Message ", ex.Message},{ "Exception Class ",this.GetType().Name},

                });
                throw ex;
            }
        }
        /// <summary>
        /// Bad rating for row 6, stored in strHandRight. Row 7 holds the left hand.
        /// </summary>
        void MoodBad6(object sender, EventArgs args)
        {
            try
            {
                strHandRight = CareWorker.Resources.AppResources.lbl_Bad;
                icon_bad_mood6.Source = "Bad.png";
                icon_smile_mood6.Source = "smile_first.png";
                icon_good_mood6.Source = "good_first.png";
                icon_meh_mood6.Source = "meh_first.png";
                icon_awful_mood6.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ",ex.StackTrace},{"Exception Message ", ex.Message},{ "Exception Class ",this.GetType().Name},

                });
                throw ex;
            }
        }
        /// <summary>
        /// Bad rating for row 7, stored in strHandLeft, the same field MoodMeh7 writes. Whichever
        /// of the two runs last decides the stored label.
        /// </summary>
        void MoodBad7(object sender, EventArgs args)
        {
            try
            {
                strHandLeft = CareWorker.Resources.AppResources.lbl_Bad;
                icon_bad_mood7.Source = "Bad.png";
                icon_smile_mood7.Source = "smile_first.png";
                icon_good_mood7.Source = "good_first.png";
                icon_meh_mood7.Source = "meh_first.png";
                icon_awful_mood7.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                // Failures in any handler go through this same report-then-rethrow path, so each
                // one is recorded once here and also reaches the event source.
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ",ex.StackTrace},{"Exception Message ", ex.Message},{ "Exception Class ",this.GetType().Name},

                });
                throw ex;
            }
        }
        /// <summary>
        /// Bad rating for row 8, stored in strKneeRight. It undoes MoodMeh8 by setting the meh face
        /// back to "meh_first.png".
        /// </summary>
        void MoodBad8(object sender, EventArgs args)
        {
            try
            {
                strKneeRight = CareWorker.Resources.AppResources.lbl_Bad;
                icon_bad_mood8.Source = "Bad.png";
                icon_smile_mood8.Source = "smile_first.png";
                icon_good_mood8.Source = "good_first.png";
                icon_meh_mood8.Source = "meh_first.png";
                icon_awful_mood8.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ",ex.StackTrace},{"Exception Message ", ex.Message},{ "Exception Class ",this.GetType().Name},

                });
                throw ex;
            }
        }
        /// <summary>
        /// Bad rating for row 9, stored in strKneeLeft, with the same pattern as row 8.
        /// </summary>
        void MoodBad9(object sender, EventArgs args)
        {
            try
            {
                strKneeLeft = CareWorker.Resources.AppResources.lbl_Bad;
                icon_bad_mood9.Source = "Bad.png";
                icon_smile_mood9.Source = "smile_first.png";
                icon_good_mood9.Source = "good_first.png";
                icon_meh_mood9.Source = "meh_first.png";
                icon_awful_mood9.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ",ex.StackTrace},{"Exception Message ", ex.Message},{ "Exception Class ",this.GetType().Name},

                });
                throw ex;
            }
        }
        /// <summary>
        /// Bad rating for row 10, stored in strFootRight. Here the field is written after the five
        /// icon updates, not before. If an icon assignment throws, strFootRight keeps its previous
        /// value while the icons already set show the new choice.
        /// </summary>
        void MoodBad10(object sender, EventArgs args)
        {
            try
            {
                icon_bad_mood10.Source = "Bad.png";
                icon_smile_mood10.Source = "smile_first.png";
                icon_good_mood10.Source = "good_first.png";
                icon_meh_mood10.Source = "meh_first.png";
                icon_awful_mood10.Source = "awful_first.png";
                // Written last, so strFootRight changes only after every row 10 icon has been
                // updated without an exception.
                strFootRight = CareWorker.Resources.AppResources.lbl_Bad;
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ",ex.StackTrace},{"Exception Message ", ex.Message},{ "Exception Class ",this.GetType().Name},

                });
                throw ex;
            }
        }
        /// <summary>
        /// Bad rating for row 11, stored in strFootLeft, the left counterpart of row 10.
        /// </summary>
        void MoodBad11(object sender, EventArgs args)
        {
            try
            {
                strFootLeft = CareWorker.Resources.AppResources.lbl_Bad;
                icon_bad_mood11.Source = "Bad.png";
                icon_smile_mood11.Source = "smile_first.png";
                icon_good_mood11.Source = "good_first.png";
                icon_meh_mood11.Source = "meh_first.png";
                icon_awful_mood11.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ",ex.StackTrace},{"Exception Message ", ex.Message},{ "Exception Class ",this.GetType().Name},

                });
                throw ex;
            }
        }
        /// <summary>
        /// Bad rating for row 12, stored in strBack, paired with MoodMeh12 on the same field and
        /// icons.
        /// </summary>
        void MoodBad12(object sender, EventArgs args)
        {
            try
            {
                strBack = CareWorker.Resources.AppResources.lbl_Bad;
                icon_bad_mood12.Source = "Bad.png";
                icon_smile_mood12.Source = "smile_first.png";
                icon_good_mood12.Source = "good_first.png";
                icon_meh_mood12.Source = "meh_first.png";
                icon_awful_mood12.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ",ex.StackTrace},{"Exception Message ", ex.Message},{ "Exception Class ",this.GetType().Name},

                });
                throw ex;
            }
        }
        /// <summary>
        /// Bad rating for row 13, stored in strHipsRight.
        /// </summary>
        void MoodBad13(object sender, EventArgs args)
        {
            try
            {
                strHipsRight = CareWorker.Resources.AppResources.lbl_Bad;
                icon_bad_mood13.Source = "Bad.png";
                icon_smile_mood13.Source = "smile_first.png";
                icon_good_mood13.Source = "good_first.png";
                icon_meh_mood13.Source = "meh_first.png";
                icon_awful_mood13.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ",ex.StackTrace},{"Exception Message ", ex.Message},{ "Exception Class ",this.GetType().Name},

                });
                throw ex;
            }
        }
        /// <summary>
        /// Bad rating for row 14, stored in strHipsLeft, the last row that has a bad handler here.
        /// </summary>
        void MoodBad14(object sender, EventArgs args)
        {
            try
            {
                strHipsLeft = CareWorker.Resources.AppResources.lbl_Bad;
                icon_bad_mood14.Source = "Bad.png";
                icon_smile_mood14.Source = "smile_first.png";
                icon_good_mood14.Source = "good_first.png";
                icon_meh_mood14.Source = "meh_first.png";
                icon_awful_mood14.Source = "awful_first.png";
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ",ex.StackTrace},{"Exception Message ", ex.Message},{ "Exception Class ",this.GetType().Name},

                });
                throw ex;
            }
        }
        /// <summary>
        /// Awful rating for row 1, stored in strShoulderRight as lbl_Awful. The awful face gets
        /// "awful.png" and the bad face is reset to "Bad_first.png", again with the capital B.
        /// </summary>
        void MoodAwful1(object sender, EventArgs args)
        {
            try
            {
                strShoulderRight = CareWorker.Resources.AppResources.lbl_Awful;
                icon_awful_mood1.Source = "awful.png";
                icon_smile_mood1.Source = "smile_first.png";
                icon_good_mood1.Source = "good_first.png";
                icon_meh_mood1.Source = "meh_first.png";
                icon_bad_mood1.Source = "Bad_first.png";
            }
            catch (Exception ex)
            {
                // If the report itself throws, that new exception leaves the catch block and the
                // rethrow below is skipped.
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ",ex.StackTrace},{"Exception Message ", ex.Message},{ "Exception Class ",this.GetType().Name},

                });
                throw ex;
            }
        }
        /// <summary>
        /// Awful rating for row 2, stored in strShoulderLeft. Setting all five icons keeps the row
        /// consistent whatever face was shown before.
        /// </summary>
        void MoodAwful2(object sender, EventArgs args)
        {
            try
            {
                strShoulderLeft = CareWorker.Resources.AppResources.lbl_Awful;
                icon_awful_mood2.Source = "awful.png";
                icon_smile_mood2.Source = "smile_first.png";
                icon_good_mood2.Source = "good_first.png";
                icon_meh_mood2.Source = "meh_first.png";
                icon_bad_mood2.Source = "Bad_first.png";
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ",ex.StackTrace},{"Exception Message ", ex.Message},{ "Exception Class ",this.GetType().Name},

                });
                throw ex;
            }
        }
        /// <summary>
        /// Awful rating for row 3, stored in strElbowRight. It resets the other four row 3 faces to
        /// their "_first" images, just as MoodBad3 does for its row.
        /// </summary>
        void MoodAwful3(object sender, EventArgs args)
        {
            try
            {
                strElbowRight = CareWorker.Resources.AppResources.lbl_Awful;
                icon_awful_mood3.Source = "awful.png";
                icon_smile_mood3.Source = "smile_first.png";
                icon_good_mood3.Source = "good_first.png";
                icon_meh_mood3.Source = "meh_first.png";
                icon_bad_mood3.Source = "Bad_first.png";
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ",ex.StackTrace},{"Exception Message ", ex.Message},{ "Exception Class ",this.GetType().Name},

                });
                // Same rethrow as every handler here. The exception goes back to the event source
                // after it has been reported.
                throw ex;
            }
        }

    }

}
