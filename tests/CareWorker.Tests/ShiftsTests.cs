/*
 * Checks the shift pages end to end: today's shift cards, the month calendar, the unavailability
 * and weekly availability forms, open shifts and the details of a past visit. Each test scripts
 * the app with AppRun.SignedIn against its own Backend. It then asserts on the printed screens and
 * queries the Backend directly to confirm what was stored or sent. Small helpers turn dates into
 * calendar commands and labels and flatten or split command lists, since several forms are reached
 * through the calendar and some commands, such as Save, recur within one run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xunit;

namespace CareWorker.Tests
{
    /// <summary>Today's shifts, calendar, unavailability, availability, open shifts, past visits.</summary>
    public class ShiftsTests
    {
        /// <summary>
        /// Dates shown on screen are formatted in the current culture, as the app shows them. Dates
        /// sent as commands always use the invariant yyyy-MM-dd form.
        /// </summary>
        static readonly CultureInfo Cur = CultureInfo.CurrentCulture;
        // day offsets of the seeded shifts of the signed-in caregiver (regular and facility)
        static readonly int[] SeededShiftDays = { -7, -1, 0, 1, 2 };

        /// <summary>Commands that show the month of day on the calendar (one swipe at most) and open the day's list.
        /// A month without shifts answers "No appointments found" first.</summary>
        static IEnumerable<string> OpenDay(DateTime day)
        {
            // Month distance example: today in December and day in the following January gives 1 *
            // 12 + 1 - 12 = 1, so one left swipe. Two days in the same month give 0, so only the
            // date command is sent.
            var today = DateTime.Today;
            int months = (day.Year - today.Year) * 12 + day.Month - today.Month;
            // Only one swipe is issued whatever the distance, so callers must pass a day in the
            // current, next or previous month.
            if (months != 0)
            {
                yield return months > 0 ? "swipe schedule left" : "swipe schedule right";
                // The alert is answered only when no seeded shift falls in the target month. For
                // example, with today the 30th of a 31-day month and day four days on, offset +2
                // lands in the next month, so no answer is sent.
                if (!SeededShiftDays.Any(o => today.AddDays(o).Month == day.Month && today.AddDays(o).Year == day.Year))
                    yield return "answer OK";
            }
            yield return "date schedule " + day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>The calendar's inline entry of a day at a time, as the app labels it ("Dec 06, 10:00 AM").</summary>
        static string Entry(DateTime day, string time) => day.ToString("MMM dd", Cur) + ", " + time;

        /// <summary>The screens printed after each run of the command, in order.</summary>
        static string[] AllAfter(AppRun run, string command) =>
            run.Transcript.Split("\n> ").Skip(1).Where(c => c.StartsWith(command + "\n", StringComparison.Ordinal))
                .Select(c => c.Substring(command.Length + 1)).ToArray();

        /// <summary>
        /// Flattens plain strings and string sequences, such as OpenDay's output, into one command
        /// array. A part of any other type fails the cast.
        /// </summary>
        static string[] Cmds(params object[] parts) =>
            parts.SelectMany(p => p is string s ? new[] { s } : (IEnumerable<string>)p).ToArray();

        [Fact]
        public void TodaysShifts_LandingPageListsSeededShifts_ButtonsOpenTasksOptionsClockInAndCarePlan()
        {
            using (var backend = new Backend())
            {
                // the morning visit already clocked in (as the clock-in page records it): its card offers the tasks
                backend.Post("/PatientCheckIn/checkIn", "{\"appointmentId\":\"apt-3001\",\"checkInTime\":\"" + DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + " 08:05:00\"}");
                // tap n taps the control numbered n on the printed screen, so these numbers are
                // tied to the landing layout asserted below; a change in card layout shifts them.
                var run = AppRun.SignedIn(backend, "tap 8", "back", "tap 9", "back", "tap 19", "back", "tap 16", "quit");
                var landing = run.After("type pinView 1234");
                Assert.Contains("=== Shift_Summaries ===", landing);
                Assert.Contains("\"Whitfield, Eleanor\"", landing);
                // The card's date uses MM-dd-yyyy in the current culture, followed by the visit's
                // start and end times.
                Assert.Contains(DateTime.Today.ToString("MM-dd-yyyy", Cur) + ", 08:00 AM 12:00 PM", landing);
                Assert.Contains("12 Oak Street, Springfield, IL 62701", landing);
                Assert.Contains("You have to complete all sections to complete the shift", landing);
                // The clocked-in visit shows its task progress, with none of its three tasks
                // answered yet.
                Assert.Contains("8.   Button: [Tasks 0/3]", landing);
                Assert.Contains("12.   Label: \"Maple Grove Day Center\"", landing);
                Assert.Contains("19.   Button: [Clock-In]", landing);
                Assert.Contains("\"Jensen, Harold\"", landing);
                Assert.Contains("75 Pine Lane, Springfield, IL 62704", landing);
                Assert.Contains("=== ToDo_Well ===", run.After("tap 8"));
                Assert.Contains("Assist with bathing", run.After("tap 8"));
                Assert.Contains("=== Options_Screen ===", run.After("tap 9"));
                Assert.Contains("=== ClockIn ===", run.After("tap 19"));
                Assert.Contains("=== Options_CarePlan ===", run.After("tap 16"));
            }
        }

        [Fact]
        public void Calendar_ShowsMonthShifts_TapOpensDaysShifts_SwipeLoadsNextMonth()
        {
            var today = DateTime.Today;
            using (var backend = new Backend())
            {
                // The day is opened by a date command and its 08:00 entry tapped. Back returns to
                // the calendar, so the swipe moves one month on from the current one.
                var run = AppRun.SignedIn(backend, "tap Home", "tap Calendar", "date schedule " + today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                    "tap " + Entry(today, "08:00 AM"), "back", "swipe schedule left", "quit");
                var month = run.After("tap Calendar");
                Assert.Contains("month " + today.ToString("yyyy-MM", CultureInfo.InvariantCulture), month);
                Assert.Contains("Month_Button: \"" + today.ToString("MMMM yyyy", Cur) + "\"", month);
                Assert.Contains("day " + today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + " ", month);
                // The month text keeps line breaks escaped, so the match contains a literal
                // backslash-n between client and agency.
                Assert.Contains("Whitfield, Eleanor\\nAgency: Sunrise Home Care", month);
                var day = run.After("tap " + Entry(today, "08:00 AM"));
                Assert.Contains("=== Shift_Summaries ===", day);
                Assert.Contains("\"Whitfield, Eleanor\"", day);
                var next = today.AddMonths(1);
                Assert.Contains("Month_Button: \"" + next.ToString("MMMM yyyy", Cur) + "\"", run.After("swipe schedule left"));
                Assert.Contains("month " + next.ToString("yyyy-MM", CultureInfo.InvariantCulture), run.After("swipe schedule left"));
            }
        }

        [Fact]
        public void Unavailability_AddShowsInCalendar_ClashGives109Message_DeleteRemovesIt()
        {
            var today = DateTime.Today;
            var day = today.AddDays(4);
            var tomorrow = today.AddDays(1);
            string D(DateTime d) => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            using (var backend = new Backend())
            {
                var run = AppRun.SignedIn(backend, Cmds("tap Home", "tap Calendar",
                    // tomorrow, whole day: clashes with the 09:00 shift
                    "tap Editor_Button", "answer Add Unavailability", "date startDateT " + D(tomorrow), "date endDate " + D(tomorrow),
                    "tap Mark Whole Day", "tap Save", "answer OK",
                    // a free day, 09:00-17:00 (the whole-day mark is taken off again)
                    "tap Editor_Button", "answer Add Unavailability", "date startDateT " + D(day), "date endDate " + D(day),
                    "tap Mark Whole Day", "time sTime 09:00", "time eTime 17:00", "tap Save", "answer OK",
                    OpenDay(day), "tap " + Entry(day, "09:00 AM"), "tap delete.png", "answer OK", "quit"));
                // Index 1 is the clashing whole-day Save for tomorrow; its message names the
                // client of tomorrow's shift.
                Assert.Contains("Eleanor Whitfield", AllAfter(run, "tap Save")[1]); // [0]: the PIN's Save at sign-in
                Assert.Contains("\"Your availability saved successfully\"", run.Transcript);
                // The saved mark appears on the day's calendar text together with both agencies
                // the caregiver works for.
                Assert.Contains("Unavailable\\nSunrise Home Care, Riverside Care Partners", run.After("date schedule " + D(day)));
                // The mark's inline entry is labelled by its 09:00 start, in the same form as a
                // shift entry.
                var details = run.After("tap " + Entry(day, "09:00 AM"));
                Assert.Contains("=== Unavailibility_Details ===", details);
                // Captions and values are printed with no space between them, hence FROM09:00 AM
                // and TO05:00 PM.
                Assert.Contains("FROM09:00 AM", details);
                Assert.Contains("TO05:00 PM", details);
                Assert.Contains("Unavailable details succssfully deleted", run.After("tap delete.png"));
                var back = run.After("answer OK");
                Assert.Contains("=== Calendar_Page ===", back);
                Assert.DoesNotContain("* galrevo", back);
                // The backend is queried directly over the span from tomorrow to the freed day to
                // check what remains stored after the delete.
                var left = backend.Post("/Unavailability/getUnavailabilityByApp",
                    "{\"emailId\":\"maria.lopez@example.com\",\"fromDate\":\"" + D(tomorrow) + "\",\"toDate\":\"" + D(day) + "\"}");
                Assert.Contains("\"104\"", left);
            }
        }

        [Fact]
        public void Availability_SavesDaysAndHours_OverlapIsRefused_DeleteDay()
        {
            using (var backend = new Backend())
            {
                // Monday and Wednesday from 09:00 to 17:00 are added for the first agency, then a
                // second Monday slot is tried. A day is deleted through trash.png, and finally the
                // add form is opened for the second agency.
                var run = AppRun.SignedIn(backend, "tap Home", "tap Calendar", "tap Editor_Button", "answer AVAILABILITY", "tap Sunrise Home Care",
                    "tap ADD AVAILABILITY", "time start_Time 09:00", "time end_Time 17:00", "toggle checkMonday", "tap Wednesday", "tap Save", "answer OK",
                    "tap ADD AVAILABILITY", "time start_Time 10:00", "time end_Time 12:00", "toggle checkMonday", "answer OK", "back",
                    "tap trash.png", "answer OK", "answer OK",
                    "back", "tap Editor_Button", "answer AVAILABILITY", "tap Riverside Care Partners", "tap ADD AVAILABILITY", "toggle checkWed", "quit");
                Assert.Contains("Availability Added.", run.After("tap Save"));
                var list = run.After("tap trash.png");
                Assert.Contains("Label: \"Monday\"", list);
                Assert.Contains("Label: \"Wednesday\"", list);
                Assert.Contains("FROM09:00 AMTO05:00 PM", list);
                // Ticking a day that already has hours is refused with a warning, and its box is
                // left unticked.
                var overlap = run.After("toggle checkMonday");
                Assert.Contains("Please select the day to edit in weekly availability.", overlap);
                Assert.Contains("CheckBox checkMonday: [ ]", overlap);
                // After the trash confirmation and its result alert, Monday is gone from the list
                // and Wednesday remains.
                var after = run.After("answer OK");
                Assert.DoesNotContain("\"Monday\"", after);
                Assert.Contains("\"Wednesday\"", after);
                // Stored availability is read by the agency-specific caregiver id rather than the
                // email, and keeps the start time in hh:mm:ss form.
                var stored = backend.Post("/Availability/getAvailability", "{\"caregiverUUID\":\"cga-101\"}");
                Assert.DoesNotContain("Monday", stored);
                Assert.Contains("\"Wednesday\"", stored);
                Assert.Contains("09:00:00", stored);
                Assert.Contains("CheckBox checkWed: [x]", run.After("toggle checkWed")); // Riverside has no Wednesday
            }
        }

        [Fact]
        public void CalendarForms_BadInput_GiveTheAppsWarnings_AndSendNothing()
        {
            var today = DateTime.Today;
            string D(DateTime d) => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            using (var backend = new Backend())
            {
                // Three bad saves follow: unavailability ending a day before it starts,
                // availability with no day ticked, and Friday availability whose end time precedes
                // its start.
                var run = AppRun.SignedIn(backend, "tap Home", "tap Calendar",
                    "tap Editor_Button", "answer Add Unavailability", "date startDateT " + D(today.AddDays(5)), "date endDate " + D(today.AddDays(4)), "tap Save",
                    "answer OK", "tap Editor_Button", "answer AVAILABILITY", "tap Sunrise Home Care", "tap ADD AVAILABILITY", "tap Save", "answer OK",
                    "time start_Time 17:00", "time end_Time 09:00", "toggle checkFri", "tap Save", "quit");
                var saves = AllAfter(run, "tap Save"); // [0]: the PIN's Save at sign-in
                Assert.Contains("Add your availability to continue", saves[1]);
                Assert.Contains("Please select atleast one day to add availability.", saves[2]);
                Assert.Contains("Please select Start and End time.", saves[3]);
                // The backend output holds neither add request, so none of the refused forms was
                // sent.
                Assert.DoesNotContain("addUnavailabilityByApp", backend.Output);
                Assert.DoesNotContain("addAvailability", backend.Output);
            }
        }

        [Fact]
        public void OpenShifts_ListDetailsWithMap_ApplyIsRecorded()
        {
            using (var backend = new Backend())
            {
                // APPLY asks for confirmation; after OK, the button turns into a disabled APPLIED
                // state.
                var run = AppRun.SignedIn(backend, "tap Home", "tap Open Shifts", "tap Details", "tap APPLY", "answer OK", "quit");
                var list = run.After("tap Open Shifts");
                Assert.Contains("=== OpenShift_Form ===", list);
                Assert.Contains("Shift Bonus - $25", list);
                Assert.Contains("310 Cedar Boulevard, Springfield, IL 62702", list);
                var details = run.After("tap Details");
                Assert.Contains("=== OpenShift_Description ===", details);
                Assert.Contains("allergiesText: \"Latex\"", details);
                Assert.Contains("bonusText: \"$25\"", details);
                // The map is centred on the shift's coordinates, and its single pin marks the
                // client there.
                Assert.Contains("VisibleRegion=39.812, -89.63", details);
                Assert.Contains("pin 1: Ruth Okafor | 39.812,-89.63", details);
                Assert.Contains("You have Successfully requested", run.After("tap APPLY"));
                Assert.Contains("[APPLIED] (disabled)", run.After("answer OK"));
                var stored = backend.Post("/OpenShift/getOpenShiftByEmail", "{\"emailId\":\"maria.lopez@example.com\"}");
                // [^}]* keeps the match inside one JSON object, so the active flag must belong to
                // the applied shift's entry.
                Assert.Matches("\"appointmentId\":\"open-5001\"[^}]*\"isActive\":\"true\"", stored);
            }
        }

        [Fact]
        public void PastVisit_CompletedCardShowsVisit_AddedSignatureIsUploadedAndSent()
        {
            // Seven days back is one of the seeded shift days, so OpenDay never has to answer the
            // empty-month alert for it.
            var day = DateTime.Today.AddDays(-7);
            using (var backend = new Backend())
            {
                // tap 2 opens the completed visit's card, ADD opens the signature pad, and Save
                // stores the drawn signature.
                var run = AppRun.SignedIn(backend, Cmds("tap Home", "tap Calendar", OpenDay(day), "tap " + Entry(day, "10:00 AM"), "tap 2",
                    "tap ADD", "sign signature_pad", "tap Save", "answer OK", "quit"));
                var visit = run.After("tap 2");
                Assert.Contains("=== PastVisit_Details ===", visit);
                Assert.Contains("Jensen, Harold", visit);
                Assert.Contains("CHECKED-IN AT " + day.ToString("MM/dd/yyyy", Cur) + " 10:02 AM", visit);
                Assert.Contains("rating_thumbUp.png", visit);
                Assert.Contains("\"Help with dressing\"", visit);
                Assert.Contains("Walk for 15 minutesReason Client refused", visit);
                Assert.Contains("[ADD\\nSIGN]", visit);
                Assert.Contains("Client signature added.", run.After("tap Save"));
                // The signature is uploaded as a blob, and the visit record read back below is
                // flagged as signed.
                Assert.Contains("PUT /blobs/", backend.Output);
                var stored = backend.Post("/Shift/getPreviousShiftDetail", "{\"appointmentId\":\"apt-3006\"}");
                Assert.Contains("\"isCaregiverSign\":\"yes\"", stored);
            }
        }
    }
}
