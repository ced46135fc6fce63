/*
 * Wellness tests drive a scripted, signed-in app session and check both what the screens show and
 * what the backend stored. Each test joins a shared start-up sequence, clock-in plus opening the
 * Wellness tiles, with its own taps, typing and dialog answers. It reads the text shown after a
 * named command, then posts to the backend directly to confirm the saved values. Every test makes
 * its own backend inside a using block, so nothing saved in one test is seen by another.
 */
using System.Linq;
using Xunit;

namespace CareWorker.Tests
{
    /// <summary>Wellness records during a visit: pain, mood, sleep, activity, hydration, meals,
    /// feeding, observations and a facility client's activities.</summary>
    public class WellnessTests
    {
        /// <summary>Clocks in to today's home shift apt-3001 (Whitfield) at the client's address and opens the
        /// Wellness tiles.</summary>
        static readonly string[] HomeWellness = AppRun.ClockInHome.Append("tap Wellness").ToArray();

        /// <summary>Clocks in to today's facility shift fac-4001, opens client Chen (apt-4101) and its Wellness tiles.</summary>
        static readonly string[] FacilityWellness = AppRun.ClockInFacility.Concat(new[] { "tap Chen, Margaret", "tap Wellness" }).ToArray();

        /// <summary>
        /// Concat builds a new array, so the shared static start-up sequences stay the same for
        /// every test. The whole command list then runs as one signed-in session against the given
        /// backend.
        /// </summary>
        static AppRun Visit(Backend backend, string[] start, params string[] commands) =>
            AppRun.SignedIn(backend, start.Concat(commands).ToArray());

        /// <summary>
        /// The request body is built by string concatenation, so "apt-3001" gives
        /// {"appointmentId":"apt-3001"}. The default targets the home appointment, and callers pass
        /// another id only when they need one.
        /// </summary>
        static string Read(Backend backend, string route, string appointmentId = "apt-3001") =>
            backend.Post(route, "{\"appointmentId\":\"" + appointmentId + "\"}");

        [Fact]
        public void PainFacesAreSavedAndShownOnReopening()
        {
            using (var backend = new Backend())
            {
                // After three faces are chosen, "answer OK" closes the save dialog, and the second
                // PAIN LEVEL tap opens the page again so the restored selection can be checked.
                var run = Visit(backend, HomeWellness, "tap PAIN LEVEL", "tap icon_smile_mood1", "tap icon_bad_mood5",
                    "tap icon_awful_mood14", "tap Save", "answer OK", "tap PAIN LEVEL");
                // This pins the exact dialog text the app shows after a pain save.
                Assert.Contains("Feeding Record Added Successfully", run.After("tap Save"));
                var reopened = run.After("tap PAIN LEVEL");
                Assert.Contains("icon_smile_mood1: smile.png", reopened);
                Assert.Contains("icon_bad_mood5: Bad.png", reopened);
                Assert.Contains("icon_awful_mood14: awful.png", reopened);
                // The backend is queried directly, so the stored body-region keys and labels are
                // checked apart from what the page rebuilt.
                var stored = Read(backend, "/Pain/getPain");
                Assert.Contains("\"shoulderR\":\"Rad\"", stored);
                Assert.Contains("\"chest\":\"Bad\"", stored);
                Assert.Contains("\"hipL\":\"Awful\"", stored);
            }
        }

        [Fact]
        public void MoodAndSleepAreSavedAndShownOnReopening()
        {
            using (var backend = new Backend())
            {
                // "back" returns to the tiles between the two pages. Each page is reopened after
                // its save, so its chosen face must come back from the stored record.
                var run = Visit(backend, HomeWellness, "tap MOOD", "tap icon_meh_mood2", "tap Save", "answer OK", "tap MOOD", "back",
                    "tap SLEEP", "tap icon_good_mood1", "tap Save", "answer OK", "tap SLEEP");
                Assert.Contains("icon_meh_mood2: meh.png", run.After("tap MOOD"));
                Assert.Contains("icon_good_mood1: good.png", run.After("tap SLEEP"));
                var stored = Read(backend, "/Wellness/getWellnessByAppointment");
                Assert.Contains("\"overAllMood\":\"Meh\"", stored);
                Assert.Contains("\"sleepQuality\":\"Good\"", stored);
            }
        }

        [Fact]
        public void MoodOrSleepSavedWithoutAFaceGetsTheWarningAndNothingIsSent()
        {
            using (var backend = new Backend())
            {
                // On the sleep page the save control is btnClockIn, so the same warning is
                // expected after it as after the mood page's Save.
                var run = Visit(backend, HomeWellness, "tap MOOD", "tap Save", "answer OK", "back", "tap SLEEP", "tap btnClockIn");
                Assert.Contains("Please select at least one attribute", run.After("tap Save"));
                Assert.Contains("Please select at least one attribute", run.After("tap btnClockIn"));
                // The backend's output log must not contain the add route, which shows the warning
                // stopped the request before it was sent.
                Assert.DoesNotContain("/Wellness/addWellnessMood", backend.Output);
            }
        }

        [Fact]
        public void ActivityButtonsAreSavedAndShownOnReopening()
        {
            using (var backend = new Backend())
            {
                // Music is tapped twice, so it switches on and then off again. TV and eat-out are
                // each tapped once and stay chosen.
                var run = Visit(backend, HomeWellness, "tap What", "tap btnTv", "tap btnMusic", "tap btnMusic", "tap btnEat",
                    "tap Save", "answer OK", "tap What");
                // Tapping an activity button leaves the page on the home (Normal_Activity) layout,
                // not the facility one.
                Assert.Contains("=== Normal_Activity ===", run.After("tap btnTv"));
                var reopened = run.After("tap What");
                // A gray image marks a chosen activity. Music was toggled back off, so it shows
                // its plain image and is stored as "0", while TV and EatOut are stored as "1".
                Assert.Contains("btnTv: [tv_gray.png]", reopened);
                Assert.Contains("btnEat: [eat_gray.png]", reopened);
                Assert.Contains("btnMusic: [music.png]", reopened);
                var stored = Read(backend, "/Wellness/getWellnessByAppointment");
                Assert.Contains("\"TV\":\"1\"", stored);
                Assert.Contains("\"EatOut\":\"1\"", stored);
                Assert.Contains("\"Music\":\"0\"", stored);
            }
        }

        [Fact]
        public void HydrationCountersGoUpAndDownAndAreReadBack()
        {
            using (var backend = new Backend())
            {
                // Water +3 -1, coffee +1, tea +1 -1, juice +2; each tap sends the new count.
                var run = Visit(backend, HomeWellness, "tap HYDRATION", "tap 4", "tap 4", "tap 4", "tap 5", "tap 9", "tap 14", "tap 15",
                    "tap 19", "tap 19", "back", "tap HYDRATION");
                // Tracing the taps, control 4 adds water and 5 takes it away, so 3 − 1 = 2.
                // Control 9 adds coffee (1), 14 and 15 cancel out for tea (0), and 19 twice gives
                // juice 2.
                var reopened = run.After("tap HYDRATION");
                Assert.Contains("LblWater: \"2\"", reopened);
                Assert.Contains("LblCoffee: \"1\"", reopened);
                Assert.Contains("LblTea: \"0\"", reopened);
                Assert.Contains("LblJuice: \"2\"", reopened);
                // The same four counters are read back from the clock-out water record, which
                // shows that each tap reached the backend and not just the labels.
                var stored = Read(backend, "/Wellness/getClockOutWater");
                Assert.Contains("\"waterValue\":\"2\"", stored);
                Assert.Contains("\"coffeeValue\":\"1\"", stored);
                Assert.Contains("\"teaValue\":\"0\"", stored);
                Assert.Contains("\"juiceValue\":\"2\"", stored);
            }
        }

        [Fact]
        public void MealCountersOnNutritionAndMealPagesAreSaved()
        {
            using (var backend = new Backend())
            {
                // The nutrition and meal pages share one counter. On the nutrition page, +2 − 1 =
                // 1. Control 1 opens the meal page showing 1, and two more taps there make 3.
                // After going back, one more tap on the nutrition page makes 4, which the reopened
                // page must show.
                var run = Visit(backend, HomeWellness, "tap NUTRTION", "tap 4", "tap 4", "tap 5", "tap 1", "tap 4", "tap 4",
                    "back", "tap 4", "back", "tap NUTRTION");
                Assert.Contains("=== Record_Meal ===", run.After("tap 1"));
                Assert.Contains("LblMeal: \"1\"", run.After("tap 1"));
                Assert.Contains("LblMeal: \"4\"", run.After("tap NUTRTION"));
                // The meal total is stored in the same clock-out record as the hydration counters.
                Assert.Contains("\"meal\":\"4\"", Read(backend, "/Wellness/getClockOutWater"));
            }
        }

        [Fact]
        public void FeedingIntakeAndOutputAreSavedAndReadBack()
        {
            using (var backend = new Backend())
            {
                // Each of the six text fields gets a distinct value, so any mix-up between intake
                // and output, or between feeding types, would show up in the reopened page.
                var run = Visit(backend, HomeWellness, "tap NUTRTION", "tap FLUID INTAKE/OUTPUT", "type oralIPText 250",
                    "type oralOPText 100", "type tubeFormulaIPText 300", "type tubeWaterOPText 50", "type parenteralIPText 500",
                    "type parenteralOPText 20", "tap Save", "answer OK", "back", "tap FLUID INTAKE/OUTPUT");
                Assert.Contains("Feeding Record Added Successfully", run.After("tap Save"));
                var reopened = run.After("tap FLUID INTAKE/OUTPUT");
                Assert.Contains("oralIPText: \"250\"", reopened);
                Assert.Contains("oralOPText: \"100\"", reopened);
                Assert.Contains("tubeFormulaIPText: \"300\"", reopened);
                Assert.Contains("tubeWaterOPText: \"50\"", reopened);
                Assert.Contains("parenteralIPText: \"500\"", reopened);
                Assert.Contains("parenteralOPText: \"20\"", reopened);
                var stored = Read(backend, "/Feeding/getClientFeedingData");
                // Each feeding type is stored as one object holding its input and output. Only
                // oral and parenteral are checked in the stored data.
                Assert.Contains("{\"type\":\"Oral\",\"inputValue\":\"250\",\"outputValue\":\"100\"}", stored);
                Assert.Contains("{\"type\":\"Parenteral\",\"inputValue\":\"500\",\"outputValue\":\"20\"}", stored);
            }
        }

        [Fact]
        public void ObservationsListTheQuestionsAndSaveYesNoAnswers()
        {
            using (var backend = new Backend())
            {
                // Yes to 1, No to 2, Yes to 3, question 4 answered and cleared again.
                var run = Visit(backend, HomeWellness, "tap CLIENT OBSERVATIONS", "tap 3", "tap 7", "tap 9", "tap 13", "tap 13",
                    "tap Save", "answer OK");
                var page = run.After("tap CLIENT OBSERVATIONS");
                Assert.Contains("Is the client eating normally?", page);
                Assert.Contains("Did the client sleep well last night?", page);
                Assert.Contains("Client Observation Added successfully.", run.After("tap Save"));
                var stored = Read(backend, "/ClientObservation/getAllCLO_Questions");
                // [^}]* keeps each match inside a single JSON object, so a question id is paired
                // only with its own answer.
                Assert.Matches("\"1\",[^}]*\"careClientObservationAnswer\":\"yes\"", stored);
                Assert.Matches("\"2\",[^}]*\"careClientObservationAnswer\":\"no\"", stored);
                Assert.Matches("\"3\",[^}]*\"careClientObservationAnswer\":\"yes\"", stored);
                // A question that was answered and then cleared is stored with an empty answer,
                // not left out.
                Assert.Matches("\"4\",[^}]*\"careClientObservationAnswer\":\"\"", stored);
            }
        }

        [Fact]
        public void FacilityClientActivitiesAreSavedForThatClientAndReadBack()
        {
            using (var backend = new Backend())
            {
                // Active, passive, reject for activities 1-3; unable for 4 chosen and taken back.
                var run = Visit(backend, FacilityWellness, "tap What", "tap 10", "tap 16", "tap 22", "tap 28", "tap 28",
                    "type edit_notes Joined in happily", "tap Save", "answer OK", "back", "tap What");
                // The client's name on the Wellness page confirms the session opened that client
                // and not the shift.
                Assert.Contains("Chen, Margaret", run.After("tap Wellness"));
                Assert.Contains("Facility Activity Saved successfully.", run.After("tap Save"));
                var reopened = run.After("tap What");
                Assert.Contains("=== Facility_Activities ===", reopened);
                Assert.Contains("10. Image: fa_active_e.png", reopened);
                Assert.Contains("16. Image: fa_passive_e.png", reopened);
                Assert.Contains("22. Image: fa_reject_e.png", reopened);
                // The image name is matched without an extension, so only its name fixes the
                // cleared state of activity 4.
                Assert.Contains("28. Image: fa_unable_d", reopened);
                Assert.Contains("Joined in happily", reopened);
                // The query uses the client's own appointment id, not the facility shift id,
                // because activities are saved per client.
                var stored = backend.Post("/Facility/getDailyActivities", "{\"appointmentId\":\"apt-4101\"}");
                Assert.Contains("\"answer\":\"active\"", stored);
                Assert.Contains("\"answer\":\"passive\"", stored);
                Assert.Contains("\"answer\":\"reject\"", stored);
                // The cleared "unable" answer must not reach the stored activities.
                Assert.DoesNotContain("\"answer\":\"unable\"", stored);
                Assert.Contains("Joined in happily", stored);
            }
        }
    }
}
