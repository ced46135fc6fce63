/*
 * Runs end-to-end checks of the shift options, driving and clock-in flows. Each test starts its
 * own backend, signs the seeded caregiver in through AppRun.SignedIn, then feeds launcher commands
 * and reads the printed screens and the backend's stored state. SignIn is ten commands, so a
 * test's first own command prints into Screens[11]; this is why the fixed indices below start
 * above ten. Some tests first prime the backend with a direct Post, so the app meets that state
 * when it loads the shift.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace CareWorker.Tests
{
    /// <summary>Shift options, drive with live location, directions, call, care plan, clock in (home and facility),
    /// facility clients.</summary>
    public class ClockInTests
    {
        /// <summary>
        /// Launcher commands that tap the home client's shift card (apt-3001 in the backend checks
        /// below) and the facility shift card (fac-4001).
        /// </summary>
        const string Home = "tap Whitfield, Eleanor", Facility = "tap Maple Grove Day Center";

        /// <summary>
        /// Fixed when the class loads; it is used to reach and tap tomorrow's entry in the
        /// calendar.
        /// </summary>
        static readonly DateTime Tomorrow = DateTime.Today.AddDays(1);

        /// <summary>
        /// Follows the keys in turn, e.g. At(state, "drive", "apt-3001", "status"). A missing key
        /// anywhere yields null instead of throwing, so an absent value makes Assert.Equal fail
        /// against null rather than throw a NullReferenceException.
        /// </summary>
        static string At(JsonNode node, params string[] path) => path.Aggregate(node, (n, key) => n?[key])?.ToString();
        /// <summary>
        /// Status of the final clockLog entry; the tests read it right after a single clock-in to
        /// see how that attempt was logged.
        /// </summary>
        static string LastLog(Backend backend) => At(backend.State["clockLog"].AsArray().Last(), "status");

        [Fact]
        public void ShiftCardOpensOptionsWithTheServersCheckInState()
        {
            using (var backend = new Backend())
            {
                // Checks apt-3001 in on the server before the app starts, so the options screen
                // has to reflect the server's state, not anything done in the app.
                backend.Post("/PatientCheckIn/checkIn", "{\"appointmentId\":\"apt-3001\"}");
                // Opens the checked-in shift, goes back and opens a shift that was not checked in,
                // which gives two contrasting options screens.
                var run = AppRun.SignedIn(backend, Home, "back", "tap Jensen, Harold");
                var open = run.After(Home);
                Assert.Contains("=== Options_Screen ===", open);
                Assert.Contains("clockin_Img: clockin_disabled.png", open);
                // The trailing newline proves the frame line ends here, so no " (disabled)" suffix
                // follows it.
                Assert.Contains("Frame clockOut_Frame (tap)\n", open);
                var closed = run.After("tap Jensen, Harold");
                Assert.Contains("clockin_Img: clock_in_enabled.png", closed);
                Assert.Contains("Frame clockOut_Frame (tap) (disabled)", closed);
            }
        }

        [Fact]
        public void ReadyToDrivePostsThePositionToTheLiveLocationStoreAndStopToggles()
        {
            using (var backend = new Backend())
            {
                // After the ten sign-in commands the indices are: 13 the first drive tap, 15 the
                // OK after Yes, 16 the second drive tap, 17 its Yes. The final 31-second wait
                // leaves time for any position sent after STOP to show up in the backend output.
                var run = AppRun.SignedIn(backend, "location 39.7500 -89.6000", Home, "tap drive_frame", "answer Yes",
                    "answer OK", "tap drive_frame", "answer Yes", "answer OK", "wait 31");
                Assert.Contains("\"Start driving to continue\"", run.Screens[13]);
                Assert.Contains("drive_Label: \"STOP\\nDRIVING\"", run.Screens[15]);
                Assert.Contains("\"Stop driving to continue\"", run.Screens[16]);
                var stopped = run.Screens[17];
                Assert.Contains("You are currently driving", stopped);
                Assert.Contains("drive_Label: \"START\\nDRIVING\"", stopped);
                // The live-location store is read straight from the backend's data folder; the
                // file must hold the posted position, the shift, and the ETA and delay fields.
                var live = File.ReadAllText(Path.Combine(backend.DataDir, "cglocation", "cg-1001.json"));
                Assert.Contains("\"latitude\":39.75,\"longitude\":-89.6", live);
                Assert.Contains("\"AppointmentID\":\"apt-3001\"", live);
                Assert.Contains("\"ETA\":", live);
                Assert.Contains("\"ShiftDelay\":", live);
                // No position reaches the store after STOP.
                Assert.DoesNotContain("/cglocation/", backend.Output.Split("/Drive/updateDriveStatus").Last());
                // Stopping leaves DriveOut as the shift's drive status on the server.
                Assert.Equal("DriveOut", At(backend.State, "drive", "apt-3001", "status"));
            }
        }

        [Fact]
        public void DirectionsOpenTheClientsMapAddressAndCallDialsTheAgency()
        {
            using (var backend = new Backend())
            {
                var run = AppRun.SignedIn(backend, Home, "tap direction_frame", "tap Call");
                // The destination is the client's seeded position, the same 39.7990,-89.6440 at
                // which the clock-in test stands inside the fence.
                Assert.Contains(">> browser: http://maps.google.com/?daddr=39.7990,-89.6440", run.After("tap direction_frame"));
                Assert.Contains(">> dial: 5550100100", run.After("tap Call"));
            }
        }

        [Fact]
        public void CarePlanShowsThePlanOfCareAndTheFacilityClientsPlans()
        {
            using (var backend = new Backend())
            {
                var run = AppRun.SignedIn(backend, Home, "tap careplan_frame", "back", "back", Facility, "tap careplan_frame");
                // Screens[12] is the first care-plan tap (Home at 11, careplan at 12). After would
                // return the later facility tap, because it finds the last run of a command.
                var home = run.Screens[12];
                Assert.Contains("=== Options_CarePlan ===", home);
                Assert.Contains("Assist with bathing", home);
                Assert.Contains("Eleanor uses a walker.", home);
                var facility = run.Last;
                Assert.Contains("Chen, Margaret", facility);
                Assert.Contains("Serve lunch", facility);
                Assert.Contains("Blood pressure check", facility);
            }
        }

        [Fact]
        public void ClockInInsideTheFenceStoresTheClockInAndOpensHomeWellness()
        {
            using (var backend = new Backend())
            {
                // Standing at the client's own position puts the device inside the fence, so no
                // over-rule is expected.
                var run = AppRun.SignedIn(backend, "location 39.7990 -89.6440", Home, "tap clockin_frame",
                    "toggle clockIn_Check", "tap btnClockIn", "answer OK");
                var page = run.After("tap clockin_frame");
                Assert.Contains("Assist with bathing", page);
                // Clock-In stays disabled until clockIn_Check is toggled, which is why the toggle
                // comes before the tap.
                Assert.Contains("Button btnClockIn: [Clock-In] (disabled)", page);
                Assert.Contains("\"Clocked In Successfully\"", run.After("tap btnClockIn"));
                Assert.Contains("=== HomeWellness ===", run.Last);
                Assert.Contains("Whitfield, Eleanor", run.Last);
                // Asked directly, the server now answers the check-in query with ResponseCode 102,
                // the same code the facility test expects after its clock-in.
                Assert.Contains("\"ResponseCode\":\"102\"", backend.Post("/PatientCheckIn/isCheckedIn", "{\"appointmentId\":\"apt-3001\"}"));
                Assert.Equal("no", At(backend.State, "checkIns", "apt-3001", "clockInOverRule"));
                Assert.Equal("Clock In Success", LastLog(backend));
            }
        }

        [Fact]
        public void ClockInRefusesWithLocationOffOverRulesFarAwayAndRefusesTooEarly()
        {
            using (var backend = new Backend())
            {
                // When tomorrow falls in another month the calendar is swiped to it; otherwise
                // "show" fills the slot, so every later command keeps its index. For example, on
                // 31 January tomorrow is in February and the swipe runs.
                var run = AppRun.SignedIn(backend, "location off", Home, "tap clockin_frame", "toggle clockIn_Check",
                    "tap btnClockIn", "answer OK",
                    "location on", "location 40.0 -89.0", "tap clockin_frame", "toggle clockIn_Check", "tap btnClockIn",
                    "answer OK", "tap Home", "tap Calendar", Tomorrow.Month != DateTime.Today.Month ? "swipe schedule left" : "show",
                    "date schedule " + Tomorrow.ToString("yyyy-MM-dd"), "tap " + Tomorrow.ToString("MMM dd") + ", 09:00 AM",
                    "tap 2", "tap clockin_frame", "toggle clockIn_Check", "tap btnClockIn");
                // Location off: the app's message, back to the options, nothing sent.
                Assert.Contains("alert: \"Message :\"  \" !\"", run.Screens[15]);
                // Screens[15] is the first btnClockIn tap and Screens[16] its OK, counted after
                // the ten sign-in commands.
                Assert.Contains("=== Options_Screen ===", run.Screens[16]);
                // Far from the client: clocked in all the same, flagged as an over-rule.
                Assert.Contains("\"Clocked In Successfully\"", run.Screens[21]);
                var checkIn = backend.State["checkIns"]["apt-3001"];
                // The 40.0 latitude sent from the far position is stored and read back as "40".
                Assert.Equal("40", At(checkIn, "inLatitude"));
                Assert.Equal("yes", At(checkIn, "clockInOverRule"));
                // The log records a failure even though the check-in was stored, so the log and
                // the check-in record are checked separately.
                Assert.Equal("Clock In Failed", LastLog(backend));
                // Tomorrow's shift (apt-3003) from the calendar: too early, whatever the hour.
                Assert.Contains("Please contact Admin for permission", run.Last);
            }
        }

        [Fact]
        public void FacilityClockInSendsFacilityCheckInAndListsTheClients()
        {
            using (var backend = new Backend())
            {
                // The device stands at the facility's position, the same one ClockInFacility uses.
                var run = AppRun.SignedIn(backend, "location 39.7680 -89.6810", Facility, "tap clockin_frame",
                    "toggle clockIn_Check", "tap btnClockIn", "answer OK");
                Assert.Contains("=== Facility_Clients ===", run.Last);
                Assert.Contains("Chen, Margaret", run.Last);
                Assert.Contains("Brooks, Walter", run.Last);
                // Facility check-ins have their own query, keyed by facilityId instead of an
                // appointment.
                Assert.Contains("\"ResponseCode\":\"102\"", backend.Post("/PatientCheckIn/isFacilityCheckedIn", "{\"facilityId\":\"fac-4001\"}"));
            }
        }

        [Fact]
        public void FacilityClientsMarkAbsentOpenTheTappedClientAndKeepItsNotes()
        {
            using (var backend = new Backend())
            {
                // Checks the facility in on the server first, so the run needs no clock-in before
                // it works with the clients.
                backend.Post("/PatientCheckIn/facilityCheckIn", "{\"facilityId\":\"fac-4001\"}");
                // From index 11: Facility, details, Mark Absent, the reason, save (15) and OK.
                // Then, with the network off, a second Mark Absent and OK, and a tap on Chen (20)
                // that must still open HomeWellness. Brooks is opened at 23, his note is saved at
                // 26, and it is reread at 30.
                var run = AppRun.SignedIn(backend, Facility, "tap details_Frame", "tap Mark Absent", "tap Home Illness",
                    "tap Btn_Save_Cl_Presence", "answer OK", "network off", "tap Mark Absent", "answer OK",
                    "tap Chen, Margaret", "network on", "back", "tap Brooks, Walter", "tap Add",
                    "type fac_notes_text Ate well today", "tap Save", "answer OK", "back", "tap Brooks, Walter", "tap Add");
                Assert.Contains("\"Attendance Successfully Updated\"", run.After("tap Btn_Save_Cl_Presence"));
                var clients = backend.Post("/Shift/getAllFacilityClients", "{\"facilityShiftId\":\"fac-4001\"}");
                // The regex allows other fields between the appointment id and the attendance
                // pair, but "." stops at line breaks, so all of them must sit on one line of the
                // answer.
                Assert.Matches("\"appointmentId\":\"apt-4101\".*\"isAttend\":\"no\",\"isAttendReason\":\"Home Illness\"", clients);
                Assert.Contains("=== HomeWellness ===", run.After("tap Chen, Margaret"));
                // Screens[23] is the first tap on Brooks; After would give the second one, at 29.
                var wellness = run.Screens[23];
                Assert.Contains("=== HomeWellness ===", wellness);
                Assert.Contains("Brooks, Walter", wellness);
                Assert.Contains("\"Care Wellness Check Added Successfully\"", run.After("tap Save"));
                // Reopening Add after going back shows the saved note, so notes persist across
                // visits.
                Assert.Contains("Editor fac_notes_text: \"Ate well today\"", run.Last);
            }
        }
    }
}
