/*
 * Drives the care-worker app through scripted command lists with AppRun.Start, often against a
 * local Backend. It then asserts on three things: the captured screen texts, the settings.json the
 * app writes in its data folder, and the backend's stored records. The helpers assume Screens[0]
 * is the starting screen and that the screen after command i sits at index i + 1. Under that
 * layout, run.After finds the screen after a command's last use and AfterFirst the screen after
 * its first. Most tests begin from AppRun.SignIn, and SignInAs swaps only its phone-entry command.
 * Tests that need a second app start reuse the same data folder and backend, so the saved session
 * carries over.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace CareWorker.Tests
{
    /// <summary>Sign-in, PIN, profile, agency invite, passcode, sign-out, inactivity lock, version check.</summary>
    public class LoginTests
    {
        // 8x4 red JPEG whose EXIF orientation is 6 (rotate 90°): shown upright it is 4 wide and 8 high.
        const string RotatedJpeg =
            "/9j/4QAiRXhpZgAATU0AKgAAAAgAAQESAAMAAAABAAYAAAAAAAD/4AAQSkZJRgABAQAAAQABAAD/2wBDAAYEBQYFBAYGBQYHBwYIChAKCgkJChQODwwQFxQYGBcUFhYaHSUfGhsjHBYWICwgIyYnKSopGR8tMC0oMCUoKSj/2wBDAQcHBwoIChMKChMoGhYaKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCj/wAARCAAEAAgDASIAAhEBAxEB/8QAFQABAQAAAAAAAAAAAAAAAAAAAAf/xAAUEAEAAAAAAAAAAAAAAAAAAAAA/8QAFQEBAQAAAAAAAAAAAAAAAAAABgj/xAAUEQEAAAAAAAAAAAAAAAAAAAAA/9oADAMBAAIRAxEAPwCdABykX//Z";

        /// <summary>The sign-in commands for another seeded phone.</summary>
        static string[] SignInAs(string phone) =>
            AppRun.SignIn.Select(c => c == "type phoneEntry 5551234567" ? "type phoneEntry " + phone : c).ToArray();

        /// <summary>The screen after the first run of cmd in cmds (AppRun.After gives the last run).</summary>
        static string AfterFirst(AppRun run, string[] cmds, string cmd) => run.Screens[Array.IndexOf(cmds, cmd) + 1];

        /// <summary>Width and height from a JPEG's frame header.</summary>
        static (int W, int H) JpegSize(byte[] b)
        {
            // Starts at offset 2 to step past the two-byte start-of-image marker, then jumps from
            // segment to segment. b[i] is the marker byte, b[i+1] its type and b[i+2..i+3] a
            // big-endian length that counts itself but not the two marker bytes, hence the extra
            // 2. For example, a segment of length 16 at offset 2 moves i to 20.
            for (int i = 2; i + 8 < b.Length; i += 2 + b[i + 2] * 256 + b[i + 3])
                if (b[i + 1] == 0xC0 || b[i + 1] == 0xC2)
                    return (b[i + 7] * 256 + b[i + 8], b[i + 5] * 256 + b[i + 6]);
            // Reached when i + 8 runs past the end before any frame marker is found, as with
            // truncated bytes or a file that is not a JPEG.
            throw new InvalidDataException("no frame header");
        }

        [Fact]
        public void LoginGuideSwipesSlidesOpensTermsAndMobileLogin()
        {
            // No backend is passed, so only screens that need no server are shown. The three left
            // swipes give Screens[2..4], and the right swipe steps back one slide.
            var run = AppRun.Start(null, Repo.NewFolder(), "wait 4", "swipe left", "swipe left", "swipe left", "swipe right",
                "tap Login", "tap \"Terms of Use\"", "quit");
            Assert.Contains("=== SplashPage ===", run.Screens[0]);
            Assert.Contains("\"Timesheet\"", run.Screens[2]);
            Assert.Contains("\"Certificates\"", run.Screens[3]);
            Assert.Contains("\"View Open Shifts\"", run.Screens[4]);
            Assert.Contains("\"Certificates\"", run.After("swipe right"));
            Assert.Contains("=== Mobile_Login ===", run.After("tap Login"));
            // Opening the terms only hands the link to the browser; the acceptance checkbox stays
            // unticked.
            var terms = run.After("tap \"Terms of Use\"");
            Assert.Contains(">> browser: https://www.careapp.example/care-worker-terms-and-conditions/", terms);
            Assert.Contains("CheckBox checkBox: [ ]", terms);
        }

        [Fact]
        public void LogInWithOtpStoresSessionAndOpensPinLock()
        {
            using (var backend = new Backend())
            {
                var dir = Repo.NewFolder();
                // The first seven sign-in commands reach the code confirmation but stop before any
                // PIN is entered, so the run ends on the PIN lock page.
                var run = AppRun.Start(backend, dir, AppRun.SignIn.Take(7).Append("quit").ToArray());
                Assert.Contains("Entry otpEntry", run.After("tap Btn_Register"));
                Assert.Contains("=== App_PinLock ===", run.After("tap Btn_Confirm"));
                // The session fields are read back from the data folder's settings.json, as the
                // app saved them after the code was accepted.
                var s = AppRun.Settings(dir);
                Assert.Equal("5551234567", (string)s["mobilePhone"]);
                Assert.Equal("cg-1001", (string)s["EmployeUUID"]);
                Assert.Equal("Lopez, Maria", (string)s["Name"]);
                Assert.Equal("maria.lopez@example.com", (string)s["Email"]);
                Assert.True((bool)s["isEmailVerified"] && (bool)s["isAgencyConnected"] && (bool)s["hasEnteredAgency"]);
            }
        }

        [Fact]
        public void LogInRefusesEmptyPhoneWrongCodeAndDisabledAccount()
        {
            using (var backend = new Backend())
            {
                // The first Register tap has the box ticked but no phone, so it must warn. The
                // second tap sends a code to 5550000000, where 000000 is refused. After the alert,
                // the {otp} attempt gets past verification only to be refused because the account
                // is disabled.
                var cmds = new[] { "wait 4", "tap Login", "toggle checkBox", "tap Btn_Register",
                    "type phoneEntry 5550000000", "tap Btn_Register", "type otpEntry 000000", "tap Btn_Confirm", "answer OK",
                    "type otpEntry {otp}", "tap Btn_Confirm", "quit" };
                var run = AppRun.Start(backend, Repo.NewFolder(), cmds);
                Assert.Contains("Label phone_Warn: \"Warn\"", AfterFirst(run, cmds, "tap Btn_Register"));
                // AfterFirst picks the first Confirm (wrong code), while After on the same command
                // gives the last one (disabled account).
                Assert.Contains("Verification Failed.", AfterFirst(run, cmds, "tap Btn_Confirm"));
                Assert.Contains("=== Mobile_Login ===", run.After("answer OK"));
                Assert.Contains("Your account is disabled.", run.After("tap Btn_Confirm"));
                Assert.Contains("=== Mobile_Login ===", run.After("tap Btn_Confirm"));
            }
        }

        [Fact]
        public void PinIsSetThenUnlocksToTodaysShifts()
        {
            using (var backend = new Backend())
            {
                var dir = Repo.NewFolder();
                // The first Save uses the two-digit 12 and is refused. After the alert, 1234 is
                // saved, a wrong 9999 leaves the auth page open, and 1234 then unlocks.
                var cmds = AppRun.SignIn.Take(7).Concat(new[] {
                    "type Entry_Password 12", "tap Save", "answer Ok", "type Entry_Password 1234", "tap Save",
                    "type pinView 9999", "type pinView 1234", "quit" }).ToArray();
                var run = AppRun.Start(backend, dir, cmds);
                Assert.Contains("Please enter a 4-digit passcode.", AfterFirst(run, cmds, "tap Save"));
                Assert.Contains("=== PinAuthPage ===", run.After("tap Save"));
                Assert.Contains("=== PinAuthPage ===", run.After("type pinView 9999"));
                var landed = run.After("type pinView 1234");
                Assert.Contains("=== Shift_Summaries ===", landed);
                Assert.Contains("Whitfield, Eleanor", landed);
                // No version prompt is expected here, unlike
                // NewServerVersionPromptsAndOpensTheStore, which posts a newer release first.
                Assert.DoesNotContain("New version", landed);
                Assert.Equal("1234", (string)AppRun.Settings(dir)["LockPassword"]);
            }
        }

        [Fact]
        public void SecondStartAsksForPinAndSendsDeviceId()
        {
            using (var backend = new Backend())
            {
                var dir = Repo.NewFolder();
                // A full sign-in run leaves a stored session; the later unlock with 1234 shows
                // that this is the saved PIN.
                AppRun.Start(backend, dir, AppRun.SignIn.Append("quit").ToArray());
                var s = AppRun.Settings(dir);
                s["DeviceToken"] = "fcm-token-42"; // as the push registration leaves it
                // The edited settings are written back before the second start so that it reads
                // the token.
                File.WriteAllText(Path.Combine(dir, "settings.json"), s.ToJsonString());
                var run = AppRun.Start(backend, dir, "wait 4", "type pinView 1234", "quit");
                Assert.Contains("=== PinAuthPage ===", run.After("wait 4"));
                Assert.Contains("=== Shift_Summaries ===", run.After("type pinView 1234"));
                // The token appears on the backend's caregiver record only after this second start
                // and unlock, which shows the app sent it.
                Assert.Equal("fcm-token-42", (string)backend.Caregiver("cg-1001")["deviceRegistrationId"]);
            }
        }

        [Fact]
        public void PauseLocksAndThePinReturnsToTheOpenPage()
        {
            using (var backend = new Backend())
            {
                // Pausing on the profile page locks the app, and a wrong 1111 keeps the lock. The
                // right PIN returns to the same profile page at navigation depth 1 rather than to
                // the landing page.
                var run = AppRun.SignedIn(backend, "tap Profile", "pause", "resume", "type pinView 1111", "type pinView 1234", "quit");
                Assert.Contains("=== PinAuthPage ===", run.After("pause"));
                Assert.Contains("=== PinAuthPage ===", run.After("type pinView 1111"));
                var back = run.After("type pinView 1234");
                Assert.Contains("=== Caregiver_Profile ===", back);
                Assert.Contains("navigation depth 1", back);
            }
        }

        [Fact]
        public void UnverifiedEmailCompletesProfileWithCameraAndGalleryPhotos()
        {
            using (var backend = new Backend())
            {
                var dir = Repo.NewFolder();
                // The image goes next to the data folder under a random name, so the camera and
                // gallery commands can point at a real file.
                var jpeg = Path.Combine(dir, "..", Guid.NewGuid().ToString("N") + ".jpg");
                File.WriteAllBytes(jpeg, Convert.FromBase64String(RotatedJpeg));
                // This seeded phone has an unverified email. The photo is uploaded once by camera
                // and once by gallery, then Save is tapped before and after the name and email are
                // filled. A last gallery upload is tried with the network off.
                var run = AppRun.Start(backend, dir, SignInAs("5559876543").Concat(new[] {
                    "answer OK", "tap profile_upload.png", "answer Camera", "camera " + jpeg, "wait 1",
                    "tap profile_upload.png", "answer Gallery", "gallery " + jpeg, "wait 1", "tap Save",
                    "type entry_first_name Thomas", "type entry_last_name Baker", "type entry_email tom.baker@example.com",
                    "tap Save", "answer OK", "network off", "tap profile_upload.png", "answer Gallery", "gallery " + jpeg, "wait 1", "quit" }).ToArray());
                Assert.Contains("Email is not verified.", run.After("type pinView 1234"));
                // An upload that fails is reported and the page stays usable.
                Assert.Contains("Unable to connect at this time. Please try again", run.After("wait 1"));
                Assert.DoesNotContain("unhandled exception", run.Transcript);
                Assert.Contains("Your email is not verified.", run.After("tap Save"));
                // The transcript must show the first-name entry empty and focused, which the first
                // Save with blank fields leads to.
                Assert.Contains("entry_first_name: \"\" placeholder \"First Name\" (focused)", run.Transcript);
                var s = AppRun.Settings(dir);
                Assert.Equal("Thomas Baker", (string)s["Name"]);
                // The stored profile image is the URL of a blob on the backend, and the caregiver
                // record carries the same URL.
                Assert.StartsWith(backend.BaseUrl + "/blobs/", (string)s["ProfileImage"]);
                var cg = backend.Caregiver("cg-1002");
                Assert.Equal("Thomas", (string)cg["firstName"]);
                Assert.Equal((string)s["ProfileImage"], (string)cg["imgURL"]);
                var uploads = Directory.GetFiles(Path.Combine(backend.DataDir, "blobs"), "*.jpg");
                Assert.Equal(2, uploads.Length); // camera, then gallery
                // Both stored uploads measure 4 wide by 8 high, the upright size, so the app
                // rotated the 8x4 source by its EXIF orientation before sending it.
                Assert.All(uploads, f => Assert.Equal((4, 8), JpegSize(File.ReadAllBytes(f)))); // EXIF rotation applied
            }
        }

        [Fact]
        public void VerifiedCaregiverWithoutAgencyInvitesOneFromContacts()
        {
            using (var backend = new Backend())
            {
                var dir = Repo.NewFolder();
                // This seeded phone belongs to a verified caregiver with no agency. The agency
                // name and city are typed, a contact's number is picked from the phone's contacts,
                // and the invite is sent and then saved.
                var run = AppRun.Start(backend, dir, SignInAs("5552223333").Concat(new[] {
                    "answer OK", "type entry_agency_name Sunnyside Care", "type entry_agency_city Springfield",
                    "tap pick_contact.png", "wait 3", "contacts", "tap 4", "tap \"(089) 567-8901\"", "tap btnSendInvite", "answer OK",
                    "tap Save", "answer OK", "quit" }).ToArray());
                Assert.Contains("Entry entry_agency_name", run.After("type pinView 1234"));
                Assert.Contains("Label: \"Conor Walsh\"", run.After("contacts"));
                Assert.Contains("=== Profile_Complete ===", run.After("tap btnSendInvite"));
                // The picked number "(089) 567-8901" is kept as digits only, 0895678901, which is
                // also what the backend stores below.
                Assert.Contains("entry_agency_contact: \"0895678901\"", run.After("tap Save"));
                Assert.Contains("Invitation Request sent successfully.", run.After("tap Save"));
                Assert.Contains("=== Caregiver_Profile ===", run.After("answer OK"));
                Assert.True((bool)AppRun.Settings(dir)["hasEnteredAgency"]);
                // The next start checks the email again: one page and one no-agency alert, not two.
                var again = AppRun.Start(backend, dir, "wait 4", "type pinView 1234", "answer OK", "wait 2", "quit");
                Assert.Contains("Unable to connect at this moment.", again.After("type pinView 1234"));
                Assert.Contains("=== Caregiver_Profile ===", again.After("wait 2"));
                Assert.DoesNotContain("alert:", again.After("wait 2"));
                // The backend persists its state in state.json under its data folder; the first
                // stored agency invite must name this caregiver, agency and number.
                var invite = JsonNode.Parse(File.ReadAllText(Path.Combine(backend.DataDir, "state.json")))["agencyInvites"][0];
                Assert.Equal("cg-1004", (string)invite["caregiver"]);
                Assert.Equal("Sunnyside Care", (string)invite["agencyName"]);
                Assert.Equal("0895678901", (string)invite["contactNo"]);
            }
        }

        [Fact]
        public void ChangePasscodeRefusesWrongOldThenSignOutKeepsOnlyDeviceToken()
        {
            using (var backend = new Backend())
            {
                var dir = Repo.NewFolder();
                // The first Save carries a wrong old passcode (9999) and is refused. The second
                // Save, after the old one is corrected to 1234, updates it to 5678, and sign-out
                // follows from the profile page.
                var cmds = AppRun.SignIn.Concat(new[] {
                    "tap Profile", "tap Passcode", "type Entry_OldPassword 9999", "type Entry_NewPassword 5678",
                    "type Entry_ConfmPassword 5678", "tap Save", "answer OK", "type Entry_OldPassword 1234", "tap Save", "answer OK",
                    "tap Profile", "tap \"Sign Out\"", "quit" }).ToArray();
                var run = AppRun.Start(backend, dir, cmds);
                // save is the index of the first "tap Save" command, so the screen it produced is
                // Screens[save + 1].
                int save = Array.IndexOf(cmds, "type Entry_ConfmPassword 5678") + 1;
                Assert.Contains("Current Passcode is wrong", run.Screens[save + 1]);
                Assert.Contains("Passcode is updated successfully", run.After("tap Save"));
                Assert.Contains("=== Login_GuideScreen ===", run.After("tap \"Sign Out\""));
                var s = AppRun.Settings(dir);
                // Sign-out clears every setting except the device token, so the key list is
                // exactly that one name.
                Assert.Equal(new[] { "DeviceToken" }, s.Select(p => p.Key).ToArray());
            }
        }

        [Fact]
        public void NewServerVersionPromptsAndOpensTheStore()
        {
            using (var backend = new Backend())
            {
                // Posting a 2.0 release to the backend's store route makes the version check
                // report a new version.
                backend.Post("/store/android/release?version=2.0", "{}");
                // Cancel dismisses the prompt shown at unlock, and opening the profile prompts
                // again. Answering Update there opens the backend's store link in the browser.
                var run = AppRun.SignedIn(backend, "answer Cancel", "tap Profile", "answer Update", "quit");
                Assert.Contains("New version is available.", run.After("type pinView 1234"));
                Assert.Contains("New version is available.", run.After("tap Profile"));
                Assert.Contains(">> browser: " + backend.BaseUrl + "/store/android", run.After("answer Update"));
            }
        }
    }
}
