/*
 * Drives the care-worker app end to end against a Backend for the home-screen and agency features.
 * Each test signs in through AppRun.SignedIn with a scripted list of commands, such as taps, typed
 * text, dialog answers, camera or gallery files and network switches. It then checks the text of
 * the screens captured after chosen commands. Where the outcome lives on the server, it also reads
 * the stored data back through backend.Post or backend.State. Each Backend is disposed by its
 * using block when the test ends.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace CareWorker.Tests
{
    /// <summary>Home &amp; agency jobs: messages, call agency, agency documents, certifications, feedback,
    /// reminders, care circle.</summary>
    public class AgencyTests
    {
        /// <summary>
        /// JSON request body carrying the caregiver's emailId, reused for backend reads that are
        /// keyed by that email.
        /// </summary>
        const string Me = "{\"emailId\":\"maria.lopez@example.com\"}";

        /// <summary>An 8x8 JPEG for the camera and gallery answers.</summary>
        static string Photo()
        {
            // Writes the image into a folder from Repo.NewFolder and returns its path. Scripts
            // append that path to their "camera " and "gallery " commands.
            var path = Path.Combine(Repo.NewFolder(), "photo.jpg");
            File.WriteAllBytes(path, Convert.FromBase64String(
                "/9j/4AAQSkZJRgABAQAAAQABAAD/2wBDABALDA4MChAODQ4SERATGCgaGBYWGDEjJR0oOjM9PDkzODdASFxOQERXRTc4UG1RV19iZ2hnPk1xeXBkeFxlZ2P/2wBDARESEhgVGC8aGi9jQjhCY2NjY2NjY2NjY2NjY2NjY2NjY2NjY2NjY2NjY2NjY2NjY2NjY2NjY2NjY2NjY2NjY2P/wAARCAAIAAgDASIAAhEBAxEB/8QAFQABAQAAAAAAAAAAAAAAAAAAAAX/xAAUEAEAAAAAAAAAAAAAAAAAAAAA/8QAFQEBAQAAAAAAAAAAAAAAAAAABAX/xAAUEQEAAAAAAAAAAAAAAAAAAAAA/9oADAMBAAIRAxEAPwCYAUgv/9k="));
            return path;
        }

        /// <summary>The screen after the n-th command that followed the sign-in.</summary>
        static string At(AppRun run, int n) => run.Screens[AppRun.SignIn.Length + n];


        /// <summary>
        /// Reads a message and opens its attachment in the browser. It replies with text and a
        /// camera photo, then deletes the reply from the outbox. The first three asserts after the
        /// script check the inbox, the message body and the attachment link. The compose asserts
        /// check that the reply is prefixed "RE:" and addressed to the sender agency.
        /// </summary>
        [Fact]
        public void Messages_OpenReadReplyWithPhotoThenDeleteFromOutbox()
        {
            using (var backend = new Backend())
            {
                var run = AppRun.SignedIn(backend, "tap Home", "tap View Messages and Alerts",
                    "tap 10", "tap View Attachment(s)1", "tap REPLY", "type messageDesc Running late",
                    "tap PhotoImage", "answer Camera", "camera " + Photo(), "tap Btn_Save", "answer OK", "back",
                    "tap 3", "tap 7", "tap Delete");
                Assert.Contains("3 rows", run.After("tap View Messages and Alerts"));
                Assert.Contains("Your Thursday visit with Eleanor moves to 9 AM.", run.After("tap 10"));
                Assert.Contains(">> browser: " + backend.BaseUrl + "/blobs/policy.png", run.After("tap View Attachment(s)1"));
                var compose = run.After("tap REPLY");
                Assert.Contains("\"RE: Schedule update\"", compose);
                Assert.Contains("thePicker: \"Sunrise Home Care\"", compose);
                Assert.Contains("Your message has been sent to Agency", run.After("tap Btn_Save"));
                Assert.Contains("Sunrise Home Care | RE: Schedule update", run.After("tap 3"));
                Assert.Contains("The selected messages are deleted successfully.", run.After("tap Delete"));

                // Opening the message must have been reported to the server: the pattern requires
                // the message's id to be followed by its "Read" flag in the inbox reply.
                Assert.Matches("\"messageId\":\"msg-1\".*?\"isView\":\"Read\"", backend.Post("/Messages/showInboxOutboxMsgs", "{\"emailId\":\"maria.lopez@example.com\",\"boxType\":\"Inbox\"}"));
                // Cuts the one flat JSON object (no nested braces) that carries the reply's title
                // out of the whole backend state, so the next checks look at that message only.
                var sent = Regex.Match(backend.State.ToJsonString(), "\\{[^{}]*\"messageTitle\":\"RE: Schedule update\"[^{}]*\\}").Value;
                Assert.Contains("Running late", sent);
                Assert.Matches("/blobs/\\w+\\.jpg", sent);
                // The reply is still found in state after the delete, with "deleted" recorded in
                // its object rather than the object being removed.
                Assert.Contains("\"deleted\"", sent);
            }
        }

        /// <summary>
        /// The network goes off just before a message is opened, so the read-status call fails. The
        /// app must then remove its loading label and fall back to the inbox's "No Alerts." alert.
        /// </summary>
        [Fact]
        public void Messages_ReadStatusFails_HidesTheLoadingAndShowsTheInboxAlert()
        {
            using (var backend = new Backend())
            {
                var run = AppRun.SignedIn(backend, "tap Home", "tap View Messages and Alerts", "network off", "tap 10");
                var inbox = run.After("tap 10");
                Assert.Contains("\"No Alerts.\"", inbox);
                Assert.DoesNotContain("loadingLabel", inbox);
            }
        }

        /// <summary>
        /// Each missing field has its own alert: Save with an agency picked but no subject, then
        /// Send with a subject but no message. The outbox query afterwards answers with
        /// ResponseCode 104, which confirms neither attempt reached the server.
        /// </summary>
        [Fact]
        public void Compose_EmptySubjectOrMessage_GetsItsOwnAlertAndSendsNothing()
        {
            using (var backend = new Backend())
            {
                var run = AppRun.SignedIn(backend, "tap Home", "tap View Messages and Alerts", "tap 4",
                    "pick thePicker Riverside Care Partners", "tap Btn_Save", "answer OK",
                    "type messageTitle Hello", "tap Send");
                Assert.Contains("\"Please enter Subject.\"", run.After("tap Btn_Save"));
                Assert.Contains("\"Please enter Message.\"", run.After("tap Send"));
                Assert.Contains("\"ResponseCode\":\"104\"", backend.Post("/Messages/showInboxOutboxMsgs", "{\"emailId\":\"maria.lopez@example.com\",\"boxType\":\"Outbox\"}"));
            }
        }

        /// <summary>
        /// The agency list comes first, then the chosen agency's numbers with their labels. Tapping
        /// a number shows up as a "&gt;&gt; dial:" line in the captured screen.
        /// </summary>
        [Fact]
        public void CallAgency_ListsAgenciesAndDialsANumber()
        {
            using (var backend = new Backend())
            {
                var run = AppRun.SignedIn(backend, "tap Home", "tap Call Agency", "tap Sunrise Home Care", "tap 5550100199");
                Assert.Contains("Riverside Care Partners", run.After("tap Call Agency"));
                var numbers = run.After("tap Sunrise Home Care");
                Assert.Contains("5550100100", numbers);
                Assert.Contains("After hours", numbers);
                Assert.Contains(">> dial: 5550100199", run.After("tap 5550100199"));
            }
        }

        /// <summary>
        /// A chosen agency's list holds only its own documents and shows the validity column.
        /// Tapping btn_switch returns to the agency picker. Both a PDF and a PNG document open in
        /// the browser through their backend blob URLs.
        /// </summary>
        [Fact]
        public void AgencyDocs_PickAgencyAndOpenADocument()
        {
            using (var backend = new Backend())
            {
                var run = AppRun.SignedIn(backend, "tap Home", "tap Agency Documents", "tap Riverside Care Partners", "tap Code of Conduct",
                    "tap btn_switch", "tap Sunrise Home Care", "tap Safety Policy");
                var docs = run.After("tap Riverside Care Partners");
                Assert.Contains("AGENCYRiverside Care Partners", docs);
                Assert.DoesNotContain("Employee Handbook", docs);
                Assert.Contains("VALID FROM", docs);
                Assert.Contains(">> browser: " + backend.BaseUrl + "/blobs/handbook.pdf", run.After("tap Code of Conduct"));
                Assert.Contains(">> browser: " + backend.BaseUrl + "/blobs/policy.png", run.After("tap Safety Policy"));
            }
        }

        /// <summary>
        /// The certificate row is tapped and a gallery photo is saved for it. Reopening the page
        /// shows that row with an UPDATE button and an uploaded .jpg blob as its image. The server
        /// then lists the certification as "Uploaded".
        /// </summary>
        [Fact]
        public void Certifications_UploadSaveAndReopen()
        {
            using (var backend = new Backend())
            {
                var run = AppRun.SignedIn(backend, "tap Home", "tap Certificates", "tap 10", "answer Gallery",
                    "gallery " + Photo(), "tap SAVE", "answer OK", "back", "tap Certificates");
                Assert.Contains("Certificate Added Successfully", run.After("tap SAVE"));
                var reopened = run.After("tap Certificates");
                // The numbered element lines must run in this order: the certificate's label, its
                // UPDATE button, then its image served from /blobs/.
                Assert.Matches("First Aid\"\\s+\\d+\\. Button: \\[UPDATE\\][^\\n]*\\s+\\d+\\. Image: http\\S+/blobs/\\w+\\.jpg", reopened);
                Assert.Contains("approved.png", reopened); // CPR, sent back unchanged, keeps its approval
                Assert.Matches("\"Certification\":\"First Aid\",\"status\":\"Uploaded\"", backend.Post("/CaregiverSkills/getCgCertification", Me));
            }
        }

        /// <summary>
        /// The same photo is attached twice, once from the camera and once from the gallery, and
        /// one copy is removed before submitting. The screen after Remove must show exactly one
        /// Remove button, and the server must store exactly one image. After OK returns to the home
        /// page, the second "tap Submit Feedback" reopens the feedback page to reach the
        /// past-feedback list.
        /// </summary>
        [Fact]
        public void Feedback_SendWithAPhotoThenSeeItInPastFeedback()
        {
            using (var backend = new Backend())
            {
                var photo = Photo();
                var run = AppRun.SignedIn(backend, "tap Home", "tap Submit Feedback", "tap Riverside Care Partners",
                    "type issues App is slow", "type features Dark mode",
                    "tap Attach Images", "answer Camera", "camera " + photo, "tap Attach Images", "answer Gallery", "gallery " + photo,
                    "tap Remove", "tap Submit Feedback", "answer OK", "tap Submit Feedback", "tap View Past Feedback");
                Assert.Single(Regex.Matches(run.After("tap Remove"), "Button: \\[Remove\\]"));
                // "tap Submit Feedback" appears three times in the script, so the screen is picked
                // by position. The 13th command after sign-in is the second of those taps, the one
                // that submits.
                Assert.Contains("Your request has been submitted to Agency", At(run, 13));
                Assert.Contains("=== HomePage ===", run.After("answer OK"));
                var past = run.After("tap View Past Feedback");
                Assert.Contains("Issues - App is slow", past);
                Assert.Contains("SUGGESTIONS - Dark mode", past);
                // Past feedback is keyed by mobile number, not by email.
                var stored = backend.Post("/Feedback/getPastFeedback", "{\"mobileNo\":\"5551234567\"}");
                Assert.Contains("\"AgencyName\":\"Riverside Care Partners\"", stored);
                Assert.Single(Regex.Matches(stored, "/blobs/\\w+\\.jpg"));
            }
        }

        /// <summary>
        /// The home page shows a reminder count of 2. One reminder is answered Yes, and the other
        /// is answered No, which asks for a typed reason. The No answer shows tasknot.png. After
        /// both are answered, the counter label is gone from the home page. The server records one
        /// as completed and the other as incompleted with the reason.
        /// </summary>
        [Fact]
        public void Reminders_YesAndNoWithReason_UpdateAndHomeCountFalls()
        {
            using (var backend = new Backend())
            {
                var run = AppRun.SignedIn(backend, "tap Home", "tap Reminders", "tap 7", "tap 11",
                    "type EnteredRecord No time yet", "tap Save", "back");
                Assert.Contains("reminder_counter: \"2\"", run.After("tap Home"));
                Assert.Contains("Renew your CPR certificate", run.After("tap Reminders"));
                Assert.Contains("Reason for update", run.After("tap 11"));
                Assert.Contains("Image: tasknot.png", run.After("tap Save"));
                Assert.DoesNotContain("reminder_counter", run.After("back"));
                var state = backend.State.ToJsonString();
                Assert.Matches("\"taskId\":\"r-1\"[^{}]*\"taskStatus\":\"completed\"", state);
                Assert.Matches("\"taskId\":\"r-2\"[^{}]*\"taskStatus\":\"incompleted\",\"reason\":\"No time yet\"", state);
            }
        }

        /// <summary>
        /// A request is seeded through the API before the app starts. Invites go to an existing
        /// contact and to a new person typed into the form. One sent request is deleted, and the
        /// Received tab must list both pending requests.
        /// </summary>
        [Fact]
        public void CareCircle_ConnectionsInviteWithdrawAndReceived()
        {
            using (var backend = new Backend())
            {
                // Seeded before sign-in, so the Received tab loaded at the end must include it as
                // Pending.
                backend.Post("/CareCircle/sendCgRequest", "{\"emailId\":\"tom.baker@example.com\",\"requestPersonFirstName\":\"Maria\",\"requestPersonEmailId\":\"maria.lopez@example.com\"}");
                var run = AppRun.SignedIn(backend, "tap Home", "tap Care Circle", "tap Invite", "tap 4", "answer Ok",
                    "tap Create An Invitation", "type entry_firstName Tom", "type entry_lastName Baker",
                    "type entry_email tom@example.com", "tap Send Invite", "answer Ok", "back",
                    "tap Sent", "tap DELETE", "answer Ok", "tap Recieved");
                Assert.Contains("Linda Whitfield", run.After("tap Care Circle"));
                Assert.Contains("Samuel Ortiz", run.After("tap Invite"));
                // "answer Ok" repeats, so screens go by position. The 5th command confirms the
                // invite sent from the Invite list, and the invited contact must no longer be
                // listed there.
                Assert.DoesNotContain("Samuel Ortiz", At(run, 5));
                Assert.Contains("An invitation has been send to Tom Baker", run.After("tap Send Invite"));
                // The 11th command confirms the new-person invite, after which the form's mobile
                // entry is empty.
                Assert.Contains("Entry entry_mobile: \"\"", At(run, 11));
                Assert.Contains("Grace Miller", run.After("tap Sent"));
                Assert.Contains("Request deleted successfully", run.After("tap DELETE"));
                // The 15th command confirms the delete. The sent list then has 2 rows and no
                // longer shows the deleted request.
                var sent = At(run, 15);
                Assert.Contains("2 rows", sent);
                Assert.DoesNotContain("Grace Miller", sent);
                Assert.Contains("David Kim | Pending", run.After("tap Recieved"));
                Assert.Contains("Tom Baker | Pending", run.After("tap Recieved"));
                // The server's sent requests keep both invites, the new person and the existing
                // contact, after the delete.
                var stored = backend.Post("/CareCircle/getCgSentRequests", Me);
                Assert.Contains("\"RequestPersonFirstName\":\"Tom\"", stored);
                Assert.Contains("\"RequestPersonFirstName\":\"Samuel\"", stored);
                Assert.DoesNotContain("6001", stored);
            }
        }
    }
}
