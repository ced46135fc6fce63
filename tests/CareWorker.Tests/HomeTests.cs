/*
 * Drives the app end to end against an in-process Backend and checks the printed screens of the
 * home dashboard, profile, language picker, tour, training, rate and share actions, and push
 * notifications. Each test builds its own Backend in a using block and seeds or inspects it with
 * Post. It then runs a scripted list of commands through AppRun and reads the screen printed after
 * a chosen command. AppRun.SignedIn puts the sign-in commands ahead of the script. AppRun.Start
 * with a data folder lets a test read the stored settings and start the app a second time on the
 * same local data.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace CareWorker.Tests
{
    /// <summary>Home dashboard, profile page, language, tour and training, rate and share, notifications and badges.</summary>
    public class HomeTests
    {
        [Fact]
        public void HomeShowsTheServersCountsAndEachTileOpensItsPage()
        {
            using (var backend = new Backend())
            {
                // One of the two unread messages is read before the app starts, so the count comes from the server's data.
                backend.Post("/Messages/messageStatus", "{\"messageId\":\"msg-1\"}");
                // Each tile is tapped and left with back, so every page is opened from the
                // dashboard. Shifts Today and Profile are reached without back, and the depth
                // checks below show the app opens them at navigation depth 1 rather than on top of
                // Home.
                var run = AppRun.SignedIn(backend, "tap Home",
                    "tap Calendar", "back", "tap Open Shifts", "back", "tap View Messages and Alerts", "back", "tap Call Agency", "back",
                    "tap Certificates", "back", "tap Reminders", "back", "tap Agency Documents", "back", "tap Submit Feedback", "back",
                    "tap Shifts Today", "tap Home", "tap Profile", "quit");
                // With two seeded unread messages and one marked read before start, the message
                // counter must read 1. The open shift and reminder counters come straight from the
                // seeded data.
                var home = run.After("tap Home");
                Assert.Contains("=== HomePage ===", home);
                Assert.Contains("Label message_counter: \"1\"", home);
                Assert.Contains("Label openshift_counter: \"2\"", home);
                Assert.Contains("Label reminder_counter: \"2\"", home);
                Assert.Contains("=== Calendar_Page ===", run.After("tap Calendar"));
                Assert.Contains("=== OpenShift_Form ===", run.After("tap Open Shifts"));
                Assert.Contains("=== Messages_Forms > Inbox ===", run.After("tap View Messages and Alerts"));
                Assert.Contains("=== CallAgency ===", run.After("tap Call Agency"));
                Assert.Contains("=== Certifications ===", run.After("tap Certificates"));
                Assert.Contains("=== Task_Reminders ===", run.After("tap Reminders"));
                Assert.Contains("=== Agency_Docs ===", run.After("tap Agency Documents"));
                Assert.Contains("=== Feedback ===", run.After("tap Submit Feedback"));
                Assert.Contains("=== Shift_Summaries ===", run.After("tap Shifts Today"));
                Assert.Contains("(navigation depth 1)", run.After("tap Shifts Today"));
                Assert.Contains("=== Caregiver_Profile ===", run.After("tap Profile"));
                Assert.Contains("(navigation depth 1)", run.After("tap Profile"));
            }
        }

        [Fact]
        public void ProfileShowsEachAgencysWeekHoursAndPointsAndItsLinksOpenTheirPages()
        {
            using (var backend = new Backend())
            {
                // The profile opens on the first agency in its picker. The picker then switches to
                // the second agency, and each settings link is opened and left with back.
                var run = AppRun.SignedIn(backend, "tap Profile", "pick agencyPicker Riverside Care Partners",
                    "tap App Language", "back", "tap App Tour", "back", "tap App Training", "back", "tap Passcode", "back", "tap App Feedback", "quit");
                // The expected hours are read from the backend rather than written out, so the
                // assertions follow whatever hours are seeded for each agency.
                var hours = JsonNode.Parse(backend.Post("/Caregiver/getCgHoursByAgency", "{\"emailId\":\"maria.lopez@example.com\"}"))["list"].AsArray();
                var sunrise = hours.First(h => (string)h["CompanyName"] == "Sunrise Home Care");
                var riverside = hours.First(h => (string)h["CompanyName"] == "Riverside Care Partners");

                var first = run.After("tap Profile");
                Assert.Contains("items: Sunrise Home Care | Riverside Care Partners", first);
                Assert.Contains("Label lbl_sch_hours: \"Scheduled Hours : " + (string)sunrise["scheduledHour"] + "\"", first);
                Assert.Contains("Label lbl_work_hours: \"Hours Worked : " + (string)sunrise["workedHour"] + "\"", first);
                // 120 points lie in the 100-500 band: the bar shows 120 / 5.
                Assert.Contains("Total Points : 120", first);
                Assert.Contains("cgpoint_progress: Progress=24", first);
                Assert.Contains("Label cgpoint_end: \"500\"", first);

                var picked = run.After("pick agencyPicker Riverside Care Partners");
                Assert.Contains("Label lbl_sch_hours: \"Scheduled Hours : " + (string)riverside["scheduledHour"] + "\"", picked);
                // Below 100 points the bar shows the points as they are, so 45.5 gives
                // Progress=45.5 with 100 as the end label, unlike the 100 to 500 band above.
                Assert.Contains("Total Points : 45.5", picked);
                Assert.Contains("cgpoint_progress: Progress=45.5", picked);
                Assert.Contains("Label cgpoint_end: \"100\"", picked);

                Assert.Contains("=== Lang_Setting ===", run.After("tap App Language"));
                Assert.Contains("=== Take_A_Tour ===", run.After("tap App Tour"));
                Assert.Contains("=== TrainingVideos ===", run.After("tap App Training"));
                Assert.Contains("=== ChangePasscode ===", run.After("tap Passcode"));
                Assert.Contains("=== Feedback ===", run.After("tap App Feedback"));
            }
        }

        [Fact]
        public void PickingALanguageShowsTheNextPagesInIt()
        {
            using (var backend = new Backend())
            {
                // Once Spanish is picked, the next commands must use the translated labels. The
                // Swahili item is picked by its Spanish name because the picker list is itself
                // translated.
                var run = AppRun.SignedIn(backend, "tap Profile", "tap App Language", "pick pickersLang Spanish",
                    "tap Perfil", "tap Idioma de la app", "pick pickersLang Suajili", "tap Wasifu", "quit");
                // The translated list below keeps this same order, so position, not text, ties
                // each item to its language.
                Assert.Contains("items: English | Korean | Spanish | Swahili", run.After("tap App Language"));
                var spanish = run.After("pick pickersLang Spanish");
                Assert.Contains("=== HomePage ===", spanish);
                Assert.Contains("\"Calendario\"", spanish);
                Assert.Contains("\"Turnos de hoy\"", spanish);
                Assert.Contains("\"Idioma de la app\"", run.After("tap Perfil"));
                Assert.Contains("items: Inglés | Coreano | Español | Suajili", run.After("tap Idioma de la app"));
                Assert.Contains("\"Kalenda\"", run.After("pick pickersLang Suajili"));
                Assert.Contains("=== Caregiver_Profile ===", run.After("tap Wasifu"));
            }
        }

        [Fact]
        public void TourStepsThroughTheGuideAndSkipsHomeAndTrainingLoadsTheCaregiversVideos()
        {
            using (var backend = new Backend())
            {
                // Five Next taps walk the guide from its start page back to Home. A second visit
                // to the tour leaves at once through Skip, and training is opened last.
                var run = AppRun.SignedIn(backend, "tap Profile", "tap App Tour", "tap Btn_Next", "tap Btn_Next", "tap Btn_Next", "tap Btn_Next", "tap Btn_Next",
                    "tap Profile", "tap App Tour", "tap Btn_Skip", "tap Profile", "tap App Training", "quit");
                // Screens are read by position: the tour's start page with its Take a Tour button,
                // then one screen per Next tap, each with its own guide image, the fifth returning
                // to HomePage.
                Assert.Contains("Button Btn_Next: [Take a Tour]", run.Screens[12]);
                Assert.Contains("Image guideImage: openshift_view.png", run.Screens[13]);
                Assert.Contains("Button Btn_Next: [Next]", run.Screens[13]);
                Assert.Contains("Image guideImage: opens_detail.png", run.Screens[14]);
                Assert.Contains("Image guideImage: shift_guide.png", run.Screens[15]);
                Assert.Contains("Image guideImage: timesheet_guide.png", run.Screens[16]);
                Assert.Contains("=== HomePage ===", run.Screens[17]);
                Assert.Contains("=== HomePage ===", run.After("tap Btn_Skip"));
                // The training page loads a web view whose address carries the signed-in
                // caregiver's id and phone number as query values.
                Assert.Contains("HybridWebView browser: https://web.trainingportal.example/apps/view/appvideo_segment?uuid=cg-1001&mobilePhone=5551234567",
                    run.After("tap App Training"));
            }
        }

        [Fact]
        public void RatingOpensTheStorePageAndInviteSharesTheTextLinkAndPicture()
        {
            using (var backend = new Backend())
            {
                // A fresh data folder is passed to Start so the path of the shared picture can be
                // built from it.
                var data = Repo.NewFolder();
                var run = AppRun.Start(backend, data, AppRun.SignIn.Concat(new[] { "tap Profile", "tap Rate Our App", "tap Invite friends Via", "quit" }).ToArray());
                // Rating prints a browser request for the store address instead of opening a page
                // inside the app.
                Assert.Contains(">> browser: market://details?id=com.garsania.careworker", run.After("tap Rate Our App"));
                var picture = Path.Combine(data, "files", "careworker_share.png");
                // The share line joins subject, text, link and picture path with vertical bars.
                // The picture path must lie under files in the data folder.
                Assert.Contains(">> share: Try Care Worker App | Hey! Checkout Care Worker App, I use it for managing my professional profile, viewing and applying to jobs for Home Care Agencies"
                    + " | https://play.google.com/store/apps/details?id=com.garsania.careworker&hl=en_IN | " + picture, run.After("tap Invite friends Via"));
                // The first four bytes must be the PNG signature, so the shared picture is a real
                // PNG image written to disk.
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(picture).Take(4).ToArray());
            }
        }

        [Fact]
        public void PushMessagesAreStoredListedDeletedAndClearTheCount()
        {
            using (var backend = new Backend())
            {
                // Both starts use this same data folder, so settings and stored messages carry
                // over from the first run to the second.
                var data = Repo.NewFolder();
                // The wait puts time between the two pushes before the timesheet message arrives.
                var run = AppRun.Start(backend, data, AppRun.SignIn.Concat(new[] {
                    "push Shift update|Your 6 PM visit moved to 7 PM", "wait 1", "push Timesheet|Submit your timesheet", "quit" }).ToArray());
                Assert.Contains(">> notification: Shift update | Your 6 PM visit moved to 7 PM", run.After("push Shift update|Your 6 PM visit moved to 7 PM"));
                var settings = AppRun.Settings(data);
                // Two pushes leave a stored badge count of 2.
                Assert.Equal(2, (int)settings["badgeCount"]);
                // The token the messaging service received is the one the login sent to the backend.
                Assert.Equal((string)settings["DeviceToken"], (string)backend.Caregiver("cg-1001")["deviceRegistrationId"]);

                // A second start: the messages were stored in the local database.
                run = AppRun.Start(backend, data, "wait 4", "type pinView 1234", "tap Home", "tap MenuItem1", "tap 3",
                    "tap DELETE ALL", "answer No", "tap DELETE ALL", "answer Yes", "quit");
                // The restart signs in with the PIN only, then opens the list through the bell
                // item. Opening the list brings the stored badge count back to 0.
                var list = run.After("tap MenuItem1");
                Assert.Contains("=== Notification_Form ===", list);
                Assert.Contains("Your 6 PM visit moved to 7 PM", list);
                Assert.Contains("Submit your timesheet", list);
                Assert.Equal(0, (int)AppRun.Settings(data)["badgeCount"]);
                // Newest first: the first row is the later message.
                var afterOne = run.After("tap 3");
                Assert.DoesNotContain("Submit your timesheet", afterOne);
                Assert.Contains("Your 6 PM visit moved to 7 PM", afterOne);
                // Answering No to DELETE ALL keeps the remaining message. The second DELETE ALL,
                // answered Yes, empties the list and shows the empty-list text.
                Assert.Contains("Your 6 PM visit moved to 7 PM", run.After("answer No"));
                Assert.Contains("No Notifications.", run.After("answer Yes"));
                Assert.DoesNotContain("Your 6 PM visit moved to 7 PM", run.After("answer Yes"));
            }
        }

        [Fact]
        public void BellItemsShowTheUnreadCountUntilTheNotificationsAreSeen()
        {
            using (var backend = new Backend())
            {
                // The push arrives before Home opens, so each page with a bell item shows a badge
                // of 1 until the notification list has been opened.
                var run = AppRun.SignedIn(backend, "push Reminder|Clock in on time", "tap Home", "tap Profile", "tap App Training",
                    "tap MenuItem1", "back", "back", "quit");
                Assert.Contains("ToolbarItem: [MenuItem1] (badge 1)", run.After("tap Home"));
                Assert.Contains("ToolbarItem: [MenuItem1] (badge 1)", run.After("tap Profile"));
                // TrainingVideos sets the badge through its Home item; with two items it is drawn on the bell.
                var training = run.After("tap App Training");
                Assert.Contains("ToolbarItem: [MenuItem1] (badge 1)", training);
                Assert.DoesNotContain("[Home] (badge", training);
                Assert.Contains("=== Notification_Form ===", run.After("tap MenuItem1"));
                // Two backs return from the list through training to the profile. The profile then
                // shows no badge on any item, because the list was seen.
                var profile = run.After("back");
                Assert.Contains("=== Caregiver_Profile ===", profile);
                Assert.DoesNotContain("(badge", profile);
            }
        }
    }
}
