/*
 * Checks offline work end to end: a shift is downloaded into the app's local database, a visit is
 * recorded with the network off, and a later sync replays it to the server. Visit appends the
 * command lists DownloadHome and OfflineVisit to the sign-in sequence, and At maps a command and
 * its occurrence to the screen that followed it. Evidence comes from the screens, from the raw
 * localAppointment.db bytes that LocalDb reads as UTF-8 text, and from the backend's request log
 * and state. The command lists depend on order, since each step starts on the page the previous
 * one left open.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace CareWorker.Tests
{
    /// <summary>Offline work: download a shift to the local database, record a visit with the
    /// network off, sync it back from the landing page.</summary>
    public class OfflineTests
    {
        /// <summary>From today's shifts: opens Whitfield (apt-3001) and taps the download tile.</summary>
        static readonly string[] DownloadHome = { "tap Whitfield, Eleanor", "tap sync_frame", "answer OK" };

        /// <summary>After the download, with the network off: clock in at the client's address, answer the four
        /// tasks, weight 150, both medications, mood Meh and two waters, a fall with notes, the contacts and the
        /// care plan read back, miles 12, expenses 5, both signatures and clock-out; it ends on HomePage.</summary>
        static readonly string[] OfflineVisit =
        {
            "network off", "back", "tap Whitfield, Eleanor", "tap clockin_frame", "location 39.7990 -89.6440",
            "toggle clockIn_Check", "tap btnClockIn", "answer OK", "back", "back", "tap details_Frame",
            "tap caretask.png", "tap 11", "tap 15", "tap 19", "tap 23", "tap btnSaveTask", "answer OK", "back",
            "tap vitals_record", "tap 12", "type EnteredRecord 150", "tap Save", "answer OK", "back",
            "tap medic_well.png", "tap 18", "tap 26", "back",
            "tap wellness_well.png", "tap MOOD", "tap icon_meh_mood2", "tap Save", "answer OK", "tap MOOD", "back",
            "tap HYDRATION", "tap 4", "tap 4", "back", "back",
            "tap emergency.png", "tap Record", "toggle switch1", "type entryBox Slipped in the kitchen", "tap Save", "answer OK",
            "back", "tap Emergency Contacts", "back", "tap Medical Contacts", "back", "back",
            "tap careplan_well.png", "back",
            "tap stackClockOut", "type Entry_Miles 12", "type Entry_Expenses 5", "tap taskyes.png", "type Entry_Comments All good",
            "tap Save", "tap CLIENT E-SIGN", "toggle checkReview", "sign signaturePadView", "tap buttonAccept", "answer OK",
            "tap cg_stack", "sign signaturePadView", "tap buttonAccept", "tap clockOut_stack", "answer OK",
        };

        /// <summary>A run from sign-in; At(cmd, n) is the screen after the n-th time the command was given.</summary>
        sealed class Visit
        {
            /// <summary>
            /// The full command list is kept so that At can find a command's position; the screen
            /// after command i is Screens[i + 1].
            /// </summary>
            readonly string[] commands;
            public readonly AppRun Run;

            public Visit(Backend backend, string dataDir, params string[][] parts)
            {
                // The sign-in sequence always comes first, followed by the parts in the order
                // given.
                commands = AppRun.SignIn.Concat(parts.SelectMany(p => p)).ToArray();
                Run = AppRun.Start(backend, dataDir, commands);
            }

            public string At(string command, int nth = 1)
            {
                // Indexes are counted over the whole list, sign-in included, so the nth "tap Save"
                // is not the nth one in OfflineVisit. Asking for more occurrences than exist makes
                // First throw InvalidOperationException.
                int at = Enumerable.Range(0, commands.Length).Where(i => commands[i] == command).Skip(nth - 1).First();
                return Run.Screens[at + 1];
            }
        }

        /// <summary>The local database file as text: its rows are JSON strings.</summary>
        internal static string LocalDb(string dataDir) =>
            Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(dataDir, "localAppointment.db")));

        [Fact]
        public void DownloadStoresTheHomeShiftAndTheFacilityShiftWithItsClients()
        {
            using (var backend = new Backend())
            {
                var dir = Repo.NewFolder();
                // The home shift is downloaded, the care plan is opened and left, and the download
                // tile is tapped again. Then the facility shift is opened and downloaded.
                var visit = new Visit(backend, dir, DownloadHome, new[] { "tap Care Plan", "back", "tap sync_frame", "answer OK",
                    "back", "tap Maple Grove Day Center", "tap sync_frame", "answer OK", "back" });
                // The first and third sync_frame taps are the home and facility downloads. The
                // second tap repeats the home download and must leave no alert after its OK.
                Assert.Contains("Sync succefully completed", visit.At("tap sync_frame", 1));
                Assert.DoesNotContain("alert:", visit.At("answer OK", 2)); // back on the page, one tap downloads once
                Assert.Contains("Sync succefully completed", visit.At("tap sync_frame", 3));
                Assert.Contains("/Shift/getAllFacilityClients", backend.Output);
                var db = LocalDb(dir);
                // Home shift: the appointment, its plan and tasks, medication, activities and contacts.
                Assert.Contains("\"appointmentId\":\"apt-3001\",\"clientIdentifier\"", db);
                Assert.Contains("\"questions\":\"Assist with bathing\"", db);
                // Requiring a prn field right after the questions value checks that the task row
                // is stored with its following fields.
                Assert.Contains("\"questions\":\"Assist with bathing\",\"prn\"", db);
                Assert.Contains("\"typeOfMedication\":\"Lisinopril\"", db);
                Assert.Contains("\"dailyActivity\":\"Morning exercise\"", db);
                Assert.Contains("\"physicianName\":\"Dr. Alan Grant\"", db);
                Assert.Contains("\"firstName\":\"Linda\"", db);
                // Facility shift: the shift, each of its clients and each client's plan.
                Assert.Contains("\"careClientName\":\"Maple Grove Day Center\"", db);
                // [^}]* keeps the match inside one JSON object, so the facility shift id must sit
                // in the same row as that client and appointment.
                Assert.Matches("\"careClientName\":\"Chen, Margaret\",\"appointmentId\":\"apt-4101\"[^}]*\"facilityShiftId\":\"fac-4001\"", db);
                Assert.Matches("\"careClientName\":\"Brooks, Walter\",\"appointmentId\":\"apt-4102\"[^}]*\"facilityShiftId\":\"fac-4001\"", db);
                Assert.Contains("\"questions\":\"Serve lunch\"", db);
                // Both downloaded cards now offer Sync in place of their actions.
                Assert.Equal(2, Regex.Matches(visit.Run.Last, @"Button: \[SYNC\]").Count);
            }
        }

        [Fact]
        public void DownloadOfTheFacilityShiftWithoutNetwork_SaysItFailed()
        {
            using (var backend = new Backend())
            {
                // The network is switched off only after the facility shift page is open, so the
                // download tile itself meets no connection.
                var visit = new Visit(backend, Repo.NewFolder(), new[] { "tap Maple Grove Day Center", "network off", "tap sync_frame" });
                var options = visit.At("tap sync_frame");
                Assert.Contains("Unable to connect at this time. Please try again", options);
                Assert.DoesNotContain("Sync succefully completed", options);
            }
        }

        [Fact]
        public void OfflineFacilityActivities_KeepTheDailyNoteWithNoActivityAnswered()
        {
            using (var backend = new Backend())
            {
                var dir = Repo.NewFolder();
                // The facility shift is downloaded and then the network is switched off. After
                // that come clock-in at a set location, one client's wellness page and a daily
                // note saved without answering any activity.
                var visit = new Visit(backend, dir, new[] { "tap Maple Grove Day Center", "tap sync_frame", "answer OK", "network off", "back",
                    "location 39.7680 -89.6810", "tap Maple Grove Day Center", "tap clockin_frame", "toggle clockIn_Check", "tap btnClockIn", "answer OK",
                    "tap Chen, Margaret", "tap Wellness", "tap What", "type edit_notes Joined in happily", "tap Save" });
                // The first "tap Save" in the list is counted as the first occurrence, so this
                // note's Save is the second.
                Assert.Contains("Facility Activity Saved successfully.", visit.At("tap Save", 2));
                Assert.Contains("\"dailyNotes\":\"Joined in happily\"", LocalDb(dir));
            }
        }

        [Fact]
        public void OfflineVisitStoresEachPageLocallyAndTheServerReceivesNothing()
        {
            using (var backend = new Backend())
            {
                var dir = Repo.NewFolder();
                // DownloadHome runs with the network on, and OfflineVisit then switches it off and
                // records the whole visit.
                var visit = new Visit(backend, dir, DownloadHome, OfflineVisit);
                Assert.Contains("Clocked In Successfully", visit.At("tap btnClockIn"));
                // Back on the options page, offline, the local check-in shows: clock-in done, clock-out open.
                var options = visit.At("back", 3);
                Assert.Contains("clockin_Img: clockin_disabled.png", options);
                Assert.Contains("clockOut_Btn: clockout_enabled.png", options);
                // Because occurrences count sign-in too, Save 2 here is the vitals save, Save 4
                // the fall alert and Save 5 the clock-out details.
                Assert.Contains("Vitals Added Successfully", visit.At("tap Save", 2));
                Assert.Contains("icon_meh_mood2: meh.png", visit.At("tap MOOD", 2));
                Assert.Contains("LblWater: \"2\"", visit.At("tap 4", 2));
                Assert.Contains("Alert Saved Successfully.", visit.At("tap Save", 4));
                Assert.Contains("\"Linda\"", visit.At("tap Emergency Contacts"));
                Assert.Contains("\"Dr. Alan Grant\"", visit.At("tap Medical Contacts"));
                Assert.Contains("\"Assist with bathing\"", visit.At("tap careplan_well.png"));
                Assert.Contains("lblMiles: \"12MILES\"", visit.At("tap Save", 5));
                Assert.Contains("Clocked Out Of Shift", visit.At("tap clockOut_stack"));
                Assert.Contains("=== HomePage ===", visit.Run.Last);
                var db = LocalDb(dir);
                // The clock-in latitude 39.7990 is stored as 39.799; clock-out uses the same
                // location, which the outLatitude check confirms.
                Assert.Contains("\"inLatitude\":\"39.799\"", db);
                Assert.Contains("\"activityId\":\"104\",\"activityStatus\":\"yes\"", db);
                Assert.Contains("\"weight\":\"150\"", db);
                // Only the start of the status value is checked, which must be a digit.
                Assert.Matches("\"medicationId\":\"m-2001-1\",\"status\":\"\\d", db);
                Assert.Contains("\"overAllMood\":\"Meh\"", db);
                Assert.Contains("\"waterValue\":\"2\"", db);
                Assert.Contains("\"clientFellNoInjury\":\"yes\"", db);
                Assert.Contains("\"comments\":\"All good\",\"workSafe\":\"Yes\",\"miles\":\"12\"", db);
                Assert.Contains("\"clientSignature\":\"ClientSignature_apt-3001.png\",\"caregiverSignature\":\"CaregiverSignature_apt-3001.png\"", db);
                Assert.Contains("\"outLatitude\":\"39.799\"", db);
                Assert.DoesNotContain("\"clockOutOverRule\":\"yes\"", db);
                // The caregiver signature image is saved as a file under the data folder's files
                // directory, and the stored record refers to it by name.
                Assert.True(File.Exists(Path.Combine(dir, "files", "CaregiverSignature_apt-3001.png")));
                // Nothing reached the server after the download's last request.
                var log = backend.Output;
                // The log is cut just past the last emergency-contacts request, the download's
                // final call. Skipping 10 characters keeps that request out of the remainder, so
                // any POST or PUT left must have come from the visit.
                var after = log.Substring(log.LastIndexOf("POST /CareClient/getEmergencyContacts") + 10);
                Assert.DoesNotContain("POST /", after);
                Assert.DoesNotContain("PUT /", after);
            }
        }

        [Fact]
        public void SyncSendsTheOfflineVisitInOrderAndTheButtonGoes()
        {
            using (var backend = new Backend())
            {
                var dir = Repo.NewFolder();
                // The network is turned back on, and the landing page's Sync button replays the
                // stored visit.
                var visit = new Visit(backend, dir, DownloadHome, OfflineVisit,
                    new[] { "network on", "tap Shifts Today", "tap SYNC", "answer OK" });
                Assert.Contains("Button: [SYNC]", visit.At("tap Shifts Today"));
                Assert.Contains("Sync successfully completed.", visit.At("tap SYNC"));
                Assert.DoesNotContain("SYNC", visit.Run.Last);
                Assert.Contains("Whitfield, Eleanor", visit.Run.Last);
                // Each stored record went to its route, clock-in first and clock-out last.
                var log = backend.Output;
                // The same cut as in the offline test leaves only the requests that the sync sent.
                var sent = log.Substring(log.LastIndexOf("POST /CareClient/getEmergencyContacts") + 10);
                // The trailing spaces on the check-in and check-out routes stop them from matching
                // longer routes that begin with the same text.
                string[] order =
                {
                    "POST /PatientCheckIn/checkIn ", "POST /CareTask/addAllSelectedTask", "POST /VitalsWS/addShiftVitals",
                    "POST /Medication/addMedication", "POST /Wellness/addClockOutWater", "POST /Wellness/addWellnessMood",
                    "POST /Alerts/addCaregiverAlerts", "POST /Appointment/addServiceExpenses", "PUT /blobs/",
                    "POST /Appointment/addSignatureAndMiles", "POST /PatientCheckIn/checkOut ",
                };
                // Every route must appear (no -1), and the positions must already be in ascending
                // order, which proves the sending order.
                var positions = order.Select(r => sent.IndexOf(r)).ToArray();
                Assert.DoesNotContain(-1, positions);
                Assert.Equal(positions.OrderBy(p => p), positions);
                // The server holds the visit as if it had been done online.
                string Read(string route) => backend.Post(route, "{\"appointmentId\":\"apt-3001\"}");
                var status = Read("/PatientCheckIn/isCheckedIn");
                Assert.Contains("\"checkInTime\"", status);
                // The check-out time must no longer be null, so the replayed check-out was
                // applied.
                Assert.DoesNotContain("\"checkOutTime\":null", status);
                Assert.Contains("\"isCaregiverSign\":\"yes\"", status);
                // The stored check-in must carry clockOutOverRule "no", matching the local record
                // that never held "yes".
                Assert.Equal("no", (string)backend.State["checkIns"]["apt-3001"]["clockOutOverRule"]);
                Assert.Contains("\"activityName\":\"Light housekeeping\",\"queId\":\"104\",\"activityStatus\":\"yes\"", Read("/CareTask/getSelectedCareTask"));
                Assert.Contains("\"weight\":\"150\"", Read("/VitalsWS/getShiftVitals"));
                Assert.Contains("\"medicationId\":\"m-2001-1\"", Read("/Medication/getGivenMedication"));
                Assert.Contains("\"medicationId\":\"m-2001-2\"", Read("/Medication/getGivenMedication"));
                Assert.Contains("\"waterValue\":\"2\"", Read("/Wellness/getClockOutWater"));
                Assert.Contains("\"overAllMood\":\"Meh\"", Read("/Wellness/getWellnessByAppointment"));
                Assert.Contains("\"notes\":\"Slipped in the kitchen\",\"clientFellNoInjury\":\"yes\"", Read("/Alerts/getClientsShiftAlerts"));
                var final = Read("/PatientCheckIn/getClockOutFinalList");
                Assert.Contains("\"miles\":\"12\"", final);
                Assert.Contains("\"expenses\":\"5\"", final);
                Assert.Contains("/blobs/", final);
                // After sync the shift is reported as Complete for this caregiver.
                Assert.Contains("\"status\":\"Complete\"", backend.Post("/Shift/getShiftInformations", "{\"caregiverUUID\":\"cg-1001\"}"));
            }
        }
    }
}
