/*
 * Checks the pages a caregiver uses during a clocked-in visit: the HomeWellness tiles, plan of
 * care, care tasks, vitals, medication, incident alerts and contacts. Every test signs in and runs
 * a fixed clock-in prefix, either for the home visit or for the first facility client. Its own
 * commands follow, and the Visit helper ends the run with quit. Assertions read the printed
 * screens, sometimes by absolute position computed from the lengths of the sign-in and clock-in
 * prefixes. Several tests then query the Backend to confirm what the page stored.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace CareWorker.Tests
{
    /// <summary>Jobs during a visit: HomeWellness tiles, plan of care, care tasks, vitals, medication, incidents, contacts.</summary>
    public class VisitTests
    {
        /// <summary>From today's shifts: clock in to apt-3001 (Whitfield, Eleanor) at the client's seeded position; lands on HomeWellness.</summary>
        static readonly string[] IntoHomeVisit = AppRun.ClockInHome;

        /// <summary>From today's shifts: clock in to fac-4001 (Maple Grove) and open the first client, Chen, Margaret.</summary>
        static readonly string[] IntoFacilityClient = AppRun.ClockInFacility.Append("tap Chen, Margaret").ToArray();

        /// <summary>
        /// The sign-in prefix comes from SignedIn, then the clock-in prefix, then the test's
        /// commands, and quit is appended so every run ends the app.
        /// </summary>
        static AppRun Visit(Backend backend, string[] into, params string[] commands) =>
            AppRun.SignedIn(backend, into.Concat(commands).Concat(new[] { "quit" }).ToArray());

        /// <summary>
        /// Regex.Escape makes the part literal, so brackets, parentheses and # in screen text count
        /// as plain characters; matches do not overlap.
        /// </summary>
        static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

        [Fact]
        public void HomeWellnessTilesOpenEachPage()
        {
            using (var backend = new Backend())
            {
                // Each tile is opened and closed with back, so every page is reached from
                // HomeWellness.
                var run = Visit(backend, IntoHomeVisit,
                    "tap vitals_well.png", "back", "tap careplan_well.png", "back", "tap medic_well.png", "back",
                    "tap emergency.png", "back", "tap caretask.png");
                // The answer OK that closes the clock-in lands on HomeWellness with the visit's
                // client shown.
                Assert.Contains("=== HomeWellness ===", run.After("answer OK"));
                Assert.Contains("Whitfield, Eleanor", run.After("answer OK"));
                Assert.Contains("=== Vitals_Wellness ===", run.After("tap vitals_well.png"));
                Assert.Contains("=== PlanofCare ===", run.After("tap careplan_well.png"));
                Assert.Contains("=== Medication_Form ===", run.After("tap medic_well.png"));
                Assert.Contains("=== Alerts_Home ===", run.After("tap emergency.png"));
                Assert.Contains("=== ToDo_Well ===", run.After("tap caretask.png"));
            }
        }

        [Fact]
        public void PlanOfCareListsTheClientsCarePlan()
        {
            using (var backend = new Backend())
            {
                var screen = Visit(backend, IntoHomeVisit, "tap careplan_well.png").After("tap careplan_well.png");
                Assert.Contains("=== PlanofCare ===", screen);
                Assert.Contains("Assist with bathing", screen);
                Assert.Contains("\"Light housekeeping\"", screen);
                Assert.Contains("Check the water temperature before bathing", screen);
                Assert.Contains("Eleanor uses a walker. Keep the hallway clear.", screen);
            }
        }

        [Fact]
        public void FacilityClientGetsItsOwnPlanOfCareAndNoMedicationMessage()
        {
            using (var backend = new Backend())
            {
                // The facility client's plan is loaded on its own, so a task from the home
                // client's plan must be absent.
                var run = Visit(backend, IntoFacilityClient, "tap careplan_well.png", "back", "tap medic_well.png", "answer OK");
                var plan = run.After("tap careplan_well.png");
                Assert.Contains("=== PlanofCare ===", plan);
                Assert.Contains("Serve lunch", plan);
                Assert.Contains("Vegetarian meals.", plan);
                Assert.DoesNotContain("Assist with bathing", plan);
                // Margaret has no medication: the app's own message, then the page closes.
                Assert.Contains("No Care Medication Form Found.", run.After("tap medic_well.png"));
                Assert.Contains("=== HomeWellness ===", run.After("answer OK"));
                Assert.Contains("Chen, Margaret", run.After("answer OK"));
            }
        }

        [Fact]
        public void CareTasksYesAndNoWithReasonAreSavedAndShownOnReopening()
        {
            using (var backend = new Backend())
            {
                var run = Visit(backend, IntoHomeVisit, "tap caretask.png",
                    "tap 11", "tap 16", "tap 51", "answer OK",             // No on breakfast, Save with no reason
                    "tap 16", "tap Client refused", "tap 51", "tap 19",    // No with a reason, Yes on medication
                    "tap btnSaveTask", "answer OK", "back", "tap caretask.png", "tap stackClockOut");
                // Screens holds one screen ahead of the first command. So 4 past both prefixes is
                // the screen after tap 51, the first Save, made with a No and no reason.
                Assert.Contains("Please type one missing item in notes section.", run.Screens[AppRun.SignIn.Length + IntoHomeVisit.Length + 4]);
                Assert.Contains("Feeding Record Added Successfully", run.After("tap btnSaveTask"));
                var reopened = run.After("tap caretask.png");
                // On reopening, two tasks show the Yes highlight colour and one shows the No
                // colour, matching the stored answers checked below.
                Assert.Equal(2, Count(reopened, "[Yes] (background #468705)"));
                Assert.Equal(1, Count(reopened, "[No] (background #FF4500)"));
                // All three tasks are answered, so the clock-out page stays open.
                Assert.Contains("=== OtherComments ===", run.After("tap stackClockOut"));

                // The query combines client and appointment ids. The breakfast task keeps its
                // reason, while a Yes answer stores an empty reason.
                var stored = backend.Post("/CareTask/getSelectedCareTask", "{\"clientUUID\":\"cl-2001\",\"appointmentIds\":\"apt-3001\"}");
                Assert.Contains("\"activityName\":\"Prepare breakfast\",\"queId\":\"102\",\"activityStatus\":\"no\",\"activityReason\":\"Client refused\"", stored);
                Assert.Contains("\"activityName\":\"Assist with bathing\",\"queId\":\"101\",\"activityStatus\":\"yes\"", stored);
                Assert.Contains("\"queId\":\"103\",\"activityStatus\":\"yes\",\"activityReason\":\"\"", stored);
            }
        }

        [Fact]
        public void VitalsAreRecordedAndShownOnReopening()
        {
            using (var backend = new Backend())
            {
                // tap n opens the vital numbered n on the page, and each Save of a filled value is
                // confirmed with an OK alert. Blood pressure takes two entries.
                var run = Visit(backend, IntoHomeVisit, "tap vitals_well.png",
                    "tap 12", "tap Save",                                            // empty weight: nothing stored
                    "tap 12", "type EnteredRecord 150", "tap Save", "answer OK",
                    "tap 16", "type EnteredRecord 120", "type EnteredRecord2 80", "tap Save", "answer OK",
                    "tap 20", "type EnteredRecord 95", "tap Save", "answer OK",
                    "tap 24", "type EnteredRecord 16", "tap Save", "answer OK",
                    "tap 28", "type EnteredRecord 72", "tap Save", "answer OK",
                    "tap 32", "tap Client Refused", "tap Save", "answer OK",
                    "back", "tap vitals_well.png");
                Assert.Contains("Vitals Added Successfully", run.After("tap Save"));
                // This is the screen after the first Save with the weight left empty, and it
                // carries no alert.
                Assert.DoesNotContain("alert:", run.Screens[AppRun.SignIn.Length + IntoHomeVisit.Length + 3]);
                var reopened = run.After("tap vitals_well.png");
                Assert.Contains("weightLBL: \"150 lb\"", reopened);
                Assert.Contains("bloodLBL: \"120/80 mmHg\"", reopened);
                Assert.Contains("glucoseLBL: \"95 mg/dl\"", reopened);
                Assert.Contains("respirationLBL: \"16 bmp\"", reopened);
                Assert.Contains("pulseLBL: \"72 bmp\"", reopened);
                Assert.Contains("temperatureLBL: \"Client Refused\"", reopened);

                var stored = backend.Post("/VitalsWS/getShiftVitals", "{\"appointmentId\":\"apt-3001\"}");
                // Blood pressure is stored as separate high and low fields, and the refusal text
                // is stored in place of a temperature.
                Assert.Contains("\"weight\":\"150\",\"highBloodPressure\":\"120\",\"lowBloodPressure\":\"80\",\"bloodGlucose\":\"95\",\"respirations\":\"16\",\"pulse\":\"72\",\"temperature\":\"Client Refused\"", stored);
            }
        }

        [Fact]
        public void MedicationGivenIsRecordedAndUndone()
        {
            using (var backend = new Backend())
            {
                // Marking the first medication as given shows wrong.png as its undo control.
                // Reopening shows the record time, and tapping wrong.png undoes the mark.
                var run = Visit(backend, IntoHomeVisit, "tap medic_well.png", "tap checked_well.png", "back", "tap medic_well.png", "tap wrong.png");
                // One past both prefixes is the screen after tap medic_well.png, the test's first
                // command.
                var listed = run.Screens[AppRun.SignIn.Length + IntoHomeVisit.Length + 1];
                Assert.Contains("\"Lisinopril\"", listed);
                Assert.Contains("\"Metformin\"", listed);
                Assert.Contains("wrong.png", run.After("tap checked_well.png"));
                var reopened = run.After("tap medic_well.png");
                Assert.Contains("\"Recorded at ", reopened);
                Assert.Contains("\"Not given\"", reopened);
                Assert.Contains("wrong.png", reopened);
                Assert.Contains("\"Not Given\"", run.After("tap wrong.png"));
                Assert.DoesNotContain("wrong.png", run.After("tap wrong.png"));
                Assert.Contains("\"104\"", backend.Post("/Medication/getGivenMedication", "{\"appointmentId\":\"apt-3001\"}"));
            }
        }

        [Fact]
        public void IncidentSwitchesAndNotesAreSavedAndShownOnReopening()
        {
            using (var backend = new Backend())
            {
                var run = Visit(backend, IntoHomeVisit, "tap emergency.png", "tap Record",
                    "tap Save", "answer OK",                                 // nothing to save: the app's warning
                    "toggle switch1", "type entryInjury Fell near the bed", "type entryBox Slipped in the kitchen",
                    "tap Save", "answer OK", "back", "tap Record");
                // This is the screen after the first Save, made before any switch or note was set.
                Assert.Contains("Please click clock-in or Appointment Completed to reload!", run.Screens[AppRun.SignIn.Length + IntoHomeVisit.Length + 3]);
                Assert.Contains("Alert Saved Successfully.", run.After("tap Save"));
                var reopened = run.After("tap Record");
                Assert.Contains("Switch switch1: on", reopened);
                Assert.Contains("entryInjury: \"Fell near the bed\"", reopened);
                Assert.Contains("entryBox: \"Slipped in the kitchen\"", reopened);

                var stored = backend.Post("/Alerts/getClientsShiftAlerts", "{\"appointmentId\":\"apt-3001\"}");
                // The switch is stored as clientFellNoInjury yes, with the injury text as its
                // notes and the free text as the general notes.
                Assert.Contains("\"notes\":\"Slipped in the kitchen\",\"clientFellNoInjury\":\"yes\",\"clientFellNoInjuryNotes\":\"Fell near the bed\"", stored);
            }
        }

        [Fact]
        public void EmergencyAndMedicalContactsListTheClientsContacts()
        {
            using (var backend = new Backend())
            {
                // Both contact pages are opened from the alerts page, the second after back.
                var run = Visit(backend, IntoHomeVisit, "tap emergency.png", "tap Emergency Contacts", "back", "tap Medical Contacts");
                var emergency = run.After("tap Emergency Contacts");
                Assert.Contains("=== Emergency_Contacts ===", emergency);
                Assert.Contains("\"Linda\"", emergency);
                Assert.Contains("\"Daughter\"", emergency);
                Assert.Contains("\"5554000001\"", emergency);
                var medical = run.After("tap Medical Contacts");
                Assert.Contains("=== Medical_Contacts ===", medical);
                Assert.Contains("\"Dr. Alan Grant\"", medical);
                Assert.Contains("\"5555000001\"", medical);
            }
        }
    }
}
