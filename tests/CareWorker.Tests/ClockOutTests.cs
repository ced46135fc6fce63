/*
 * Tests the clock-out flow of a visit end to end, from the comments page through client and
 * caregiver signatures to the final clock-out. Scripts are built from reusable parts that must run
 * in order, because each part starts on the screen the previous one leaves. Visit clocks in and
 * answers the tasks, Summary saves the comments page, and Signed completes both signature steps.
 * Run signs in, joins the parts and starts the app on a chosen data folder, so tests can read the
 * app's settings and recorded files afterwards. Results are checked in screen text, in the
 * server's close-out record, in backend.State and in blob files on disk.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace CareWorker.Tests
{
    /// <summary>Clock-out: miles and comments, client signature or voice, caregiver signature, final clock-out.</summary>
    public class ClockOutTests
    {
        /// <summary>At the client's seeded position, clock in to apt-3001 (it opens HomeWellness), answer its three
        /// tasks Yes, save, and open the clock-out page from ToDo_Well.</summary>
        static readonly string[] Visit = AppRun.ClockInHome.Concat(new[]
        {
            "tap caretask.png", "tap 11", "tap 15", "tap 19", "tap btnSaveTask", "answer OK", "tap stackClockOut",
        }).ToArray();

        /// <summary>The visit, then miles, expenses, safe shift and comments saved: the summary (TaskDetails_Well).</summary>
        static readonly string[] Summary = Visit.Concat(new[]
        {
            "type Entry_Miles 12", "type Entry_Expenses 5", "tap taskyes.png", "type Entry_Comments All good", "tap Save",
        }).ToArray();

        /// <summary>Client not able to sign, then the caregiver signs and accepts.</summary>
        static readonly string[] Signed =
        {
            "tap CLIENT E-SIGN", "toggle checkReview", "tap buttonNotAble", "answer OK",
            "tap CAREGIVER E-SIGN", "sign signaturePadView", "tap buttonAccept", "answer OK",
        };

        /// <summary>
        /// AppRun.Start is used instead of SignedIn so the caller can pass the data folder. Every
        /// script ends with "quit", which adds one last screen; indexes counted from the end must
        /// allow for it.
        /// </summary>
        static AppRun Run(Backend backend, string data, params string[][] parts) =>
            AppRun.Start(backend, data, AppRun.SignIn.Concat(parts.SelectMany(p => p)).Append("quit").ToArray());

        /// <summary>
        /// Posts the appointment id and takes the first element of the returned array as that
        /// appointment's close-out record.
        /// </summary>
        static JsonNode FinalList(Backend backend, string id) =>
            JsonNode.Parse(backend.Post("/PatientCheckIn/getClockOutFinalList", "{\"appointmentId\":\"" + id + "\"}"))[0];

        /// <summary>The stored blob the URL names, as the server keeps it.</summary>
        static byte[] Blob(Backend backend, string url) =>
            File.ReadAllBytes(Path.Combine(backend.DataDir, "blobs", url.Substring(url.LastIndexOf('/') + 1)));

        /// <summary>
        /// The first Save happens before the safe-shift answer and must keep the comments page. The
        /// second Save, after answering Yes, must open the summary with the saved values. The
        /// server's close-out record must hold the same values as strings.
        /// </summary>
        [Fact]
        public void ClockOutStart_SavesMilesExpensesCommentsAndShowsTheSummary()
        {
            using (var backend = new Backend())
            {
                var run = Run(backend, Repo.NewFolder(), Visit, new[]
                {
                    "type Entry_Miles 12", "type Entry_Expenses 5", "type Entry_Comments All good", "tap Save", "answer OK",
                    "tap taskyes.png", "tap Save",
                });
                Assert.Contains("=== OtherComments ===", run.After("tap stackClockOut"));
                // Save before the safe-shift answer: the app's own message, the page stays.
                var first = run.After("answer OK");
                Assert.Contains("=== OtherComments ===", first);
                // Counting back from the end: the quit screen is Count-1, then the second Save,
                // the taskyes tap and OK. Count-5 is therefore the screen right after the first
                // Save, where the alert shows.
                Assert.Contains("Please select Safe Shift Experience.", run.Screens[run.Screens.Count - 5]);
                var summary = run.After("tap Save");
                Assert.Contains("=== TaskDetails_Well ===", summary);
                // Visit answered three tasks, and the label shows the count joined to "COMPLETED".
                Assert.Contains("completeTask: \"3COMPLETED\"", summary);
                Assert.Contains("lblMiles: \"12 MILES\"", summary);
                Assert.Contains("lblComments: \"All good\"", summary);
                Assert.Contains("lblWork: \"Yes\"", summary);
                Assert.Contains("lblExpenses: \"5\"", summary);
                // The caregiver step stays disabled until the client has signed or recorded a
                // voice note.
                Assert.Contains("cg_stack (tap) (disabled)", summary);
                var stored = FinalList(backend, "apt-3001");
                Assert.Equal("12", (string)stored["miles"]);
                Assert.Equal("5", (string)stored["expenses"]);
                Assert.Equal("All good", (string)stored["comments"]);
                Assert.Equal("Yes", (string)stored["workSafe"]);
            }
        }

        /// <summary>
        /// Clock Out is tapped right after clock-in with no tasks answered. The app must stay on
        /// HomeWellness with the office message, and the server must hold no closeOut entry at all.
        /// </summary>
        [Fact]
        public void ClockOutStart_WithTasksUnanswered_ShowsTheTaskMessageAndGoesBack()
        {
            using (var backend = new Backend())
            {
                var run = Run(backend, Repo.NewFolder(), new[]
                {
                    "location 39.7990 -89.6440", "tap Clock-In", "toggle clockIn_Check", "tap btnClockIn", "answer OK", "tap Clock Out",
                });
                var screen = run.After("tap Clock Out");
                Assert.Contains("=== HomeWellness ===", screen);
                Assert.Contains("If you have performed this shift, please connect with your office", screen);
                Assert.Null(backend.State["closeOut"]);
            }
        }

        /// <summary>
        /// Visit is run without its last command, then the script backs out to the shift list and
        /// taps Clock Out there. The screen after the final "back" is checked, and it must be
        /// Shift_Summaries. That shows only one comments page was pushed by that single tap.
        /// </summary>
        [Fact]
        public void ClockOutFromTodaysShifts_OneTapOpensOneCommentsPage()
        {
            using (var backend = new Backend())
            {
                var steps = Visit.Take(Visit.Length - 1).Concat(new[] { "back", "back", "back", "tap Clock Out", "back" }).ToArray();
                var run = Run(backend, Repo.NewFolder(), steps);
                Assert.Contains("=== OtherComments ===", run.After("tap Clock Out"));
                Assert.Contains("=== Shift_Summaries ===", run.Screens[AppRun.SignIn.Length + steps.Length]);
            }
        }

        /// <summary>
        /// Ticking checkReview enables Next, and Clear blanks the pad before the second signature.
        /// Accept uploads the signature and stores its URL and the appointment id in the app
        /// settings. The summary then unlocks the caregiver step but keeps clock-out locked.
        /// </summary>
        [Fact]
        public void ClientSignature_ClearSignSave_UploadsAndUnlocksTheCaregiverStep()
        {
            using (var backend = new Backend())
            {
                var data = Repo.NewFolder();
                var run = Run(backend, data, Summary, new[]
                {
                    "tap CLIENT E-SIGN", "toggle checkReview", "sign signaturePadView", "tap Clear", "sign signaturePadView",
                    "tap buttonAccept", "answer OK",
                });
                Assert.Contains("Label: \"Next\"", run.After("tap CLIENT E-SIGN"));
                Assert.Contains("IsBlank=True", run.After("tap Clear"));
                Assert.Contains("Client Signature Saved Successfully", run.After("tap buttonAccept"));
                var summary = run.After("answer OK");
                Assert.Contains("=== TaskDetails_Well ===", summary);
                Assert.Contains("cl_sign: right.png", summary);
                Assert.DoesNotContain("cg_stack (tap) (disabled)", summary);
                Assert.Contains("clockOut_stack (tap) (disabled)", summary);
                var settings = AppRun.Settings(data);
                Assert.Equal("apt-3001", (string)settings["Cl_Sign_Id"]);
                var url = (string)settings["ClientSign"];
                Assert.StartsWith(backend.BaseUrl + "/blobs/", url);
                // The first four bytes are the PNG file signature, so the uploaded blob is a PNG
                // image.
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, Blob(backend, url).Take(4).ToArray());
            }
        }

        /// <summary>
        /// The recording goes to files/CgVoiceapt-3001.3gpp in the data folder, a name built from a
        /// prefix and the appointment id. "wait 1" lets it run for a moment before Stop. The
        /// uploaded blob must be byte-for-byte the local file.
        /// </summary>
        [Fact]
        public void ClientVoice_RecordStopPlaySave_UploadsTheRecordingAndUnlocksTheCaregiverStep()
        {
            using (var backend = new Backend())
            {
                var data = Repo.NewFolder();
                var run = Run(backend, data, Summary, new[]
                {
                    "tap CLIENT E-SIGN", "tap VOICE RECORDING", "tap btnRecord", "wait 1", "tap btnStop", "tap btnPlay",
                    "tap btnContinue", "answer Ok",
                });
                Assert.Contains("btnStop: ic_stop.png", run.After("tap btnRecord"));
                Assert.Contains("btnPlay: ic_play.png", run.After("tap btnStop"));
                Assert.Contains(">> play: " + Path.Combine(data, "files", "CgVoiceapt-3001.3gpp"), run.After("tap btnPlay"));
                Assert.Contains("Voice recorded successfully.", run.After("tap btnContinue"));
                var summary = run.After("answer Ok");
                Assert.Contains("=== TaskDetails_Well ===", summary);
                Assert.DoesNotContain("cg_stack (tap) (disabled)", summary);
                var settings = AppRun.Settings(data);
                Assert.Equal("apt-3001", (string)settings["Cl_Voice_Id"]);
                var url = (string)settings["VoiceRecordURL"];
                Assert.StartsWith(backend.BaseUrl + "/blobs/", url);
                Assert.EndsWith(".3gpp", url);
                Assert.Equal(File.ReadAllBytes(Path.Combine(data, "files", "CgVoiceapt-3001.3gpp")), Blob(backend, url));
            }
        }

        /// <summary>
        /// The client-cannot-sign path stores "No Sign" in the client setting. The caregiver's
        /// signature URL must match the signatureUrl the server returns for the appointment, and
        /// the summary must unlock the clock-out step.
        /// </summary>
        [Fact]
        public void CaregiverSignature_Accept_UploadsAndRegistersItAndUnlocksClockOut()
        {
            using (var backend = new Backend())
            {
                var data = Repo.NewFolder();
                var run = Run(backend, data, Summary, Signed);
                Assert.Contains("Client is not able to sign", run.After("tap buttonNotAble"));
                Assert.Contains("=== CaregiverSign ===", run.After("tap CAREGIVER E-SIGN"));
                var summary = run.After("answer OK");
                Assert.Contains("cg_sign: right.png", summary);
                Assert.DoesNotContain("clockOut_stack (tap) (disabled)", summary);
                var settings = AppRun.Settings(data);
                Assert.Equal("No Sign", (string)settings["ClientSign"]);
                Assert.Equal("apt-3001", (string)settings["Cg_Sign_Id"]);
                var url = (string)settings["CaregiverSign"];
                Assert.Equal(url, (string)FinalList(backend, "apt-3001")["signatureUrl"]);
                Assert.True(Blob(backend, url).Length > 0);
                // "No Sign" is not a client signature URL.
                Assert.Null(backend.State["closeOut"]["apt-3001"]["clientSignatureUrl"]);
            }
        }

        /// <summary>
        /// A live-location file for the caregiver is written into the backend's data folder before
        /// the run, and the server must delete it on clock-out. Afterwards the shift shows as
        /// completed, the server has a check-out time and a "Clock Out Success" log entry, and the
        /// override flag is "no".
        /// </summary>
        [Fact]
        public void FinalClockOut_StepsUnlockInTurn_ClocksOutAndTheShiftShowsCompleted()
        {
            using (var backend = new Backend())
            {
                var data = Repo.NewFolder();
                var live = Path.Combine(backend.DataDir, "cglocation", "cg-1001.json");
                File.WriteAllText(live, "{\"latitude\":39.79,\"longitude\":-89.64}");
                var run = Run(backend, data, Summary, Signed, new[] { "tap CLOCK-OUT", "answer Ok", "tap Shifts Today" });
                // Without the caregiver's signature the clock-out step stays locked.
                Assert.Contains("clockOut_stack (tap) (disabled)", run.After("tap Save"));
                Assert.Contains("Clocked Out Of Shift At", run.After("tap CLOCK-OUT"));
                Assert.Contains("=== HomePage ===", run.After("answer Ok"));
                var shifts = run.After("tap Shifts Today");
                // Cuts the shift list from this client's entry up to the next entry's heading, so
                // the following checks see only this shift's card.
                var card = shifts.Substring(shifts.IndexOf("Whitfield, Eleanor"), shifts.IndexOf("Maple Grove Day Center") - shifts.IndexOf("Whitfield, Eleanor"));
                Assert.Contains("Completed Shifts (YTD)", card);
                Assert.DoesNotContain("Clock", card);
                var status = JsonNode.Parse(backend.Post("/PatientCheckIn/isCheckedIn", "{\"appointmentId\":\"apt-3001\"}"));
                Assert.False(string.IsNullOrEmpty((string)status["checkOutTime"]));
                var state = backend.State;
                Assert.Equal("no", (string)state["checkIns"]["apt-3001"]["clockOutOverRule"]);
                Assert.Contains(state["clockLog"].AsArray(), l => (string)l["status"] == "Clock Out Success" && (string)l["appointmentId"] == "apt-3001");
                Assert.False(File.Exists(live));
                var settings = AppRun.Settings(data);
                // After clock-out the app empties every signature and voice setting.
                foreach (var key in new[] { "ClientSign", "Cl_Sign_Id", "CaregiverSign", "Cg_Sign_Id", "VoiceRecordURL" })
                    Assert.Equal("", (string)settings[key]);
            }
        }

        /// <summary>
        /// The device sits away from the client's seeded position. The clock-out still goes
        /// through, but with clockOutOverRule "yes" and a "Clock Out Failed" log entry. That entry
        /// stores the latitude as the string "39.9", from the typed 39.9000.
        /// </summary>
        [Fact]
        public void FinalClockOut_AwayFromTheClient_ClocksOutWithTheOverRuleAndLogsTheFailedPlace()
        {
            using (var backend = new Backend())
            {
                var run = Run(backend, Repo.NewFolder(), Summary, Signed, new[] { "location 39.9000 -89.9000", "tap CLOCK-OUT", "answer Ok" });
                Assert.Contains("=== HomePage ===", run.After("answer Ok"));
                var state = backend.State;
                Assert.Equal("yes", (string)state["checkIns"]["apt-3001"]["clockOutOverRule"]);
                Assert.Contains(state["clockLog"].AsArray(), l => (string)l["status"] == "Clock Out Failed" && (string)l["latitude"] == "39.9");
            }
        }

        /// <summary>
        /// With location off, OK returns to the comments page, and the check-in keeps a null
        /// checkOutTime.
        /// </summary>
        [Fact]
        public void FinalClockOut_WithLocationOff_GoesBackAndSendsNoClockOut()
        {
            using (var backend = new Backend())
            {
                var run = Run(backend, Repo.NewFolder(), Summary, Signed, new[] { "location off", "tap CLOCK-OUT", "answer OK" });
                var back = run.After("answer OK");
                Assert.Contains("=== OtherComments ===", back);
                Assert.DoesNotContain("Clocked Out Of Shift", back);
                Assert.Null(backend.State["checkIns"]["apt-3001"]["checkOutTime"]);
            }
        }

        /// <summary>
        /// The network goes off after an online clock-in. The app still confirms the clock-out and
        /// keeps it in its local database, read through OfflineTests.LocalDb.
        /// </summary>
        [Fact]
        public void FinalClockOut_OfflineAfterAnOnlineClockIn_IsStoredAndConfirmed()
        {
            using (var backend = new Backend())
            {
                var data = Repo.NewFolder();
                var run = Run(backend, data, Summary, Signed, new[] { "network off", "tap CLOCK-OUT", "answer Ok" });
                Assert.Contains("Clocked Out Of Shift", run.After("tap CLOCK-OUT"));
                Assert.Contains("=== HomePage ===", run.After("answer Ok"));
                Assert.Contains("\"appointmentId\":\"apt-3001\",\"outLatitude\"", OfflineTests.LocalDb(data));
            }
        }

        /// <summary>
        /// Clocks in at a facility and saves two client presences, then opens clock-out. Answering
        /// No to the safe-shift question asks for a reason, and the summary has no task count. The
        /// Signed part covers staff who cannot sign. The second "tap CLOCK-OUT" performs the
        /// clock-out, and the facility's close-out must hold the miles, "No", the reason and a
        /// signature blob URL.
        /// </summary>
        [Fact]
        public void FacilityShift_MilesWithReason_StaffCannotSign_CaregiverSigns_ClocksOutTheFacility()
        {
            using (var backend = new Backend())
            {
                var run = Run(backend, Repo.NewFolder(), new[]
                {
                    "location 39.7680 -89.6810", "tap 19", "toggle clockIn_Check", "tap btnClockIn", "answer OK",
                    "tap 9", "tap Home Illness", "tap Btn_Save_Cl_Presence", "answer OK",
                    "tap 16", "tap Respite", "tap Btn_Save_Cl_Presence", "answer OK",
                    "tap CLOCK-OUT", "type Entry_Miles 3", "tap taskno.png", "type noReason Client fell", "tap Save",
                }, Signed, new[] { "tap CLOCK-OUT", "answer Ok" });
                var summary = run.After("tap Save");
                Assert.Contains("lblReason: \"Reason: Client fell\"", summary);
                Assert.DoesNotContain("completeTask", summary);
                Assert.Contains("=== HomePage ===", run.After("answer Ok"));
                var state = backend.State;
                var closeOut = state["closeOut"]["fac-4001"];
                Assert.Equal("3", (string)closeOut["miles"]);
                Assert.Equal("No", (string)closeOut["workSafe"]);
                Assert.Equal("Client fell", (string)closeOut["reason"]);
                Assert.StartsWith(backend.BaseUrl + "/blobs/", (string)closeOut["signatureUrl"]);
                Assert.False(string.IsNullOrEmpty((string)state["checkIns"]["fac-4001"]["checkOutTime"]));
            }
        }
    }
}
