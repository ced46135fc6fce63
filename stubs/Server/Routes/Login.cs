// Stand-in backend (see Program.cs): login, device, app version, profile, agencies, summary,
// certificates and feedback routes.
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using static CareWorker.Server.Api;
using static CareWorker.Server.Store;

namespace CareWorker.Server.Routes;

public static class Login
{
    public static void Map(WebApplication app, Store st)
    {
        // ---- A. login, device, app version
        app.Post(st, "/Login/requestOtpToLogin", q =>
        {
            var phone = Req.Digits(q["mobilePhone"]);
            if (Blank(phone) || phone.Length < 7) return Fail("Enter a valid mobile number");
            var cg = st.Find("caregivers", "mobilePhone", phone);
            if (cg == null)
            {   // a new number signs up: an empty account that Profile_Complete fills in
                cg = new JsonObject { ["uuid"] = "cg-" + st.NextId(), ["mobilePhone"] = phone, ["countryCode"] = q["countryCode"] ?? "+1",
                    ["firstName"] = "", ["lastName"] = "", ["email"] = "", ["isMailVerified"] = "no", ["imgURL"] = "", ["disabled"] = false };
                st.Arr("caregivers").Add(cg);
            }
            var code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
            st.Obj("otp")[phone] = code;
            q.Write();
            // The code only goes to the server console; a real OTP login has to get it to the
            // phone, which nothing here does.
            Console.WriteLine($"OTP for {phone}: {code}");
            return Ok("OTP sent");
        });

        app.Post(st, "/Login/verifyOtpToLogin", q =>
        {
            var phone = Req.Digits(q["mobilePhone"]);
            var cg = st.Find("caregivers", "mobilePhone", phone);
            var expected = phone == null ? null : S(st.Obj("otp")[phone]);
            if (cg == null || expected == null || (q["oTP", "otp"] ?? "").Trim() != expected) return Fail("OTP verification failed");
            st.Obj("otp").Remove(phone);
            q.Write();
            if (cg["disabled"]?.GetValue<bool>() == true) return R("114", "Account disabled");
            var token = "tok-" + Convert.ToHexString(RandomNumberGenerator.GetBytes(12)).ToLowerInvariant();
            st.Obj("sessions")[token] = S(cg, "uuid");
            if (q["deviceRegistrationId"] is string dev) cg["deviceRegistrationId"] = dev;
            if (q["deviceType"] is string dt) cg["deviceType"] = dt;
            var email = S(cg, "email");
            return R("113", "Login successful", new JsonObject
            {
                ["jwtToken"] = token, ["uuid"] = S(cg, "uuid"), ["firstName"] = S(cg, "firstName"), ["lastName"] = S(cg, "lastName"),
                ["imgURL"] = S(cg, "imgURL") ?? "", ["emailStatus"] = Blank(email) ? "0" : "1", ["email"] = email ?? "",
                ["isMailVerified"] = S(cg, "isMailVerified") == "yes" ? "yes" : "no",
                ["isConnectedWithAnyAgency"] = st.Links(cg).Any() ? "1" : "0",
            });
        });

        app.Post(st, "/Login/updateDeviceId", q =>
        {
            var cg = q.Cg;
            if (cg == null) return Fail("Unknown mobile number");
            cg["deviceRegistrationId"] = q["deviceRegistrationId"] ?? "";
            q.Write();
            return Ok("Device updated");
        });

        foreach (var (path, key) in new[] { ("/AppVersion/getAndroidAppVersion", "android"), ("/AppVersion/getiOSAppVersion", "ios") })
            app.Post(st, path, q => st.Root["appVersion"]?[key] is JsonObject v
                ? Ok("Success", new JsonObject { ["dataList"] = new JsonArray(Pick(v, "version", "appUrl")) })
                : Fail("No version"));

        // the store publishing a release (stand-in for the store's console): the version the routes above answer
        app.MapPost("/store/{key}/release", (string key, string version) =>
        {
            lock (st)
            {
                if (st.Root["appVersion"]?[key] is not JsonObject v || string.IsNullOrWhiteSpace(version)) return Results.NotFound("Unknown store or version");
                v["version"] = version;
                st.Save();
                return Results.Text(key + " version " + version + " released.");
            }
        });

        // ---- B. profile, email, agencies, summary
        app.Post(st, "/Caregiver/checkEmailVerify", q =>
        {
            var cg = q.Cg;
            return cg != null && !Blank(S(cg, "email")) && S(cg, "isMailVerified") == "yes"
                ? Ok("Email verified", new JsonObject { ["isConnectedWithAnyAgency"] = st.Links(cg).Any() ? "1" : "0" })
                : Fail("Email not verified");
        });

        app.Post(st, "/Caregiver/addCgEmailAddress", q =>
        {
            var phone = Req.Digits(q["mobilePhone"]);
            var cg = st.Find("caregivers", "mobilePhone", phone) ?? q.Cg;
            var email = q["email"]?.Trim();
            if (cg == null || Blank(email) || !email.Contains('@')) return Fail("Email not saved");
            var other = st.All("caregivers").FirstOrDefault(c => Eq(S(c, "email"), email) && c != cg);
            if (other != null) return R("109", "Email already connected with another mobile number", new JsonObject { ["oldMobileNo"] = S(other, "mobilePhone") });
            if (!Eq(S(cg, "email"), email)) { cg["email"] = email; cg["isMailVerified"] = "no"; }
            if (!Blank(q["firstName"])) cg["firstName"] = q["firstName"];
            if (q["lastName"] != null) cg["lastName"] = q["lastName"];
            if (q["img_url"] != null) cg["imgURL"] = q["img_url"];
            q.Write();
            if (S(cg, "isMailVerified") != "yes")
                Console.WriteLine($"Verification mail for {email}: {q.Base}/Caregiver/verifyEmail?email={Uri.EscapeDataString(email)}");
            return Ok("Email saved", new JsonObject { ["isConnectedWithAnyAgency"] = st.Links(cg).Any() ? "1" : "0" });
        });

        // the link in the verification mail (stand-in for the mail itself)
        app.MapGet("/Caregiver/verifyEmail", (string email) =>
        {
            lock (st)
            {
                var cg = st.Find("caregivers", "email", email);
                if (cg == null) return Results.NotFound("Unknown email");
                cg["isMailVerified"] = "yes";
                st.Save();
                return Results.Text("Email " + email + " verified.");
            }
        });

        app.Post(st, "/Caregiver/inviteAgency", q =>
        {
            var cg = q.Cg;
            if (cg == null || Blank(q["agencyName"]) || (Blank(q["agencyEmail"]) && Blank(q["contactNo"]))) return Fail("Invitation not sent");
            st.Arr("agencyInvites").Add(new JsonObject
            {
                ["caregiver"] = S(cg, "uuid"), ["agencyName"] = q["agencyName"], ["agencyEmail"] = q["agencyEmail"] ?? "",
                ["contactNo"] = q["contactNo"] ?? "", ["city"] = q["city"] ?? "", ["createdOn"] = DT(DateTime.Now)
            });
            q.Write();
            return Ok("Invitation sent");
        });

        app.Post(st, "/Agency/getCallAgencyList", q => List("list", st.Links(q.Cg).Select(l => AgencyRow(st, l)), "No agency connected"));
        app.Post(st, "/Agency/getConnectedAgencyList", q => List("list", st.Links(q.Cg).Select(l => AgencyRow(st, l)), "No agency connected"));

        app.Post(st, "/Agency/getAgencySpecificDocs", q =>
        {
            var link = st.Link(q["uuid"]);
            var docs = link == null ? Enumerable.Empty<JsonObject>() : Items(st.Agency(S(link, "agency"))?["documents"]);
            return List("dataList", docs.Select(d => (JsonNode)new JsonObject
            {
                ["Id"] = S(d, "Id"), ["documentsName"] = S(d, "documentsName"), ["imageUrl"] = S(d, "imageUrl"), ["esignature"] = "",
                ["validForm"] = D(st.Day(d, "validFromOffset")), ["validTill"] = D(st.Day(d, "validTillOffset"))
            }), "No documents");
        });

        app.Post(st, "/Caregiver/getCgHoursByAgency", q =>
        {
            var cg = q.Cg;
            var from = ParseDate(q["fromDate"]) ?? st.Today.AddDays(-(int)st.Today.DayOfWeek);
            var to = ParseDate(q["toDate"]) ?? from.AddDays(6);
            return List("list", st.Links(cg).Select(l =>
            {
                var ag = S(l, "agency");
                double sched = 0, worked = 0;
                foreach (var s in st.All("shifts").Concat(st.All("facilityShifts")))
                {
                    if (!Eq(S(s, "caregiver"), S(cg, "uuid")) || !Eq(S(s, "agency"), ag) || S(s, "status") == "Cancel") continue;
                    var day = st.Day(s);
                    if (day < from || day > to) continue;
                    sched += ShiftHours(s);
                    worked += st.WorkedHours(S(s, "appointmentId") ?? S(s, "facilityShiftId"));
                }
                return (JsonNode)new JsonObject
                {
                    ["CompanyName"] = S(st.Agency(ag), "companyName"), ["scheduledHour"] = Num(sched), ["workedHour"] = Num(worked),
                    ["carePoints"] = S(l, "carePoints") ?? "0"
                };
            }), "No agency connected");
        });

        app.Post(st, "/Caregiver/getSummaryProfile", q =>
        {
            var cg = q.Cg;
            if (cg == null) return Fail("Unknown caregiver");
            var id = S(cg, "uuid");
            var day = ParseDate(q["date"]) ?? DateTime.Today;
            var agencies = st.Links(cg).Select(l => S(l, "agency")).ToList();
            int unread = st.All("messages").Count(m => Eq(S(m, "caregiver"), id) && m["deleted"] == null && S(m, "isView") != "Read");
            int open = st.All("openShifts").Count(o => agencies.Contains(S(o, "agency")) && st.Day(o, "toDayOffset") >= st.Today && st.Rec("openShiftApplications", S(o, "appointmentId"), false) == null);
            int reminders = st.All("reminders").Count(r => Eq(S(r, "caregiver"), id) && r["taskStatus"] == null);
            var mine = st.All("shifts").Concat(st.All("facilityShifts")).Where(s => Eq(S(s, "caregiver"), id) && S(s, "status") != "Cancel").ToList();
            var today = mine.Where(s => st.Day(s) == day).ToList();
            int upcoming = mine.Count(s => st.Day(s) >= day && !st.IsDone(S(s, "appointmentId") ?? S(s, "facilityShiftId")));
            return Ok("Success", new JsonObject
            {
                ["dataList"] = new JsonArray(new JsonObject
                {
                    ["unreadMessageCount"] = unread.ToString(), ["openShiftCount"] = open.ToString(), ["newRemindersCount"] = reminders.ToString(),
                    ["upcomingShiftCount"] = upcoming.ToString(),
                    ["scheduleHour"] = Num(today.Sum(ShiftHours)),
                    ["actualHour"] = Num(today.Sum(s => st.WorkedHours(S(s, "appointmentId") ?? S(s, "facilityShiftId"))))
                })
            });
        });

        // ---- C. certificates
        app.Post(st, "/CaregiverSkills/getCgCertification", q =>
        {
            var cg = q.Cg;
            if (cg == null) return Fail("Unknown caregiver");
            var docs = st.Rec("certDocs", S(cg, "uuid"));
            return List("certificateList", st.All("certificates").Select(c =>
            {
                var d = docs[S(c, "certificationID")] as JsonObject;
                var url = S(d, "documentUrl") ?? "";
                return (JsonNode)new JsonObject
                {
                    ["certificationID"] = S(c, "certificationID"), ["Certification"] = S(c, "Certification"),
                    ["status"] = Blank(url) ? "Not uploaded" : "Uploaded", ["documentUrl"] = url,
                    ["approveStatus"] = new JsonArray(st.Links(cg).Select(l => (JsonNode)new JsonObject
                    {
                        ["CaregiverUUID"] = S(l, "caregiverId"), ["CompanyName"] = S(st.Agency(S(l, "agency")), "companyName"),
                        ["IsApprove"] = S(d?["approvals"] as JsonObject, S(l, "agency")) == "yes" ? "yes" : "no"
                    }).ToArray())
                };
            }), "No certificates");
        });

        app.Post(st, "/CaregiverSkills/addCgCertification", q =>
        {
            var cg = q.Cg;
            var list = q.A("certifications");
            if (cg == null || list == null) return Fail("Nothing saved");
            var docs = st.Rec("certDocs", S(cg, "uuid"));
            foreach (var c in Items(list))
            {
                var id = S(c, "certificationID"); var url = S(c, "documentUrl");
                if (Blank(id) || Blank(url) || st.Find("certificates", "certificationID", id) == null) continue;
                if (Eq(S(docs[id] as JsonObject, "documentUrl")?.Replace("{base}", q.Base), url)) continue; // seeded urls are kept as {base}/...
                docs[id] = new JsonObject { ["documentUrl"] = url, ["approvals"] = new JsonObject() }; // a new document waits for approval
            }
            q.Write();
            return Ok("Certificates saved");
        });

        // ---- O. feedback
        app.Post(st, "/Feedback/addFeedback", q =>
        {
            if (Blank(q["issue"]) && Blank(q["suggest"])) return Fail("Nothing to send");
            var link = st.Link(q["clientUUID"]);
            var agency = link == null ? null : st.Agency(S(link, "agency"));
            var phone = Req.Digits(q["clientName", "mobileNo"]) ?? S(q.Cg, "mobilePhone");
            st.Arr("feedback").Add(new JsonObject
            {
                ["mobileNo"] = phone, ["AgencyName"] = S(agency, "companyName") ?? "CareWorker App", ["Issue"] = q["issue"] ?? "",
                ["Suggest"] = q["suggest"] ?? "", ["Likes"] = q["likes"] ?? "", ["createdOn"] = DT(DateTime.Now), ["FeedbackStatus"] = "Open",
                ["FeedbackResponse"] = "", ["attachments"] = q.A("attachment") is JsonArray a && a.Count > 0 ? a.ToJsonString() : ""
            });
            q.Write();
            return Ok("Feedback sent");
        });

        app.Post(st, "/Feedback/getPastFeedback", q =>
        {
            var phone = Req.Digits(q["mobileNo"]) ?? S(q.Cg, "mobilePhone");
            return List("dataList", st.All("feedback").Where(f => Eq(S(f, "mobileNo"), phone)).Reverse().Select(f => (JsonNode)new JsonObject
            {
                ["AgencyName"] = S(f, "AgencyName"), ["FeedbackStatus"] = S(f, "FeedbackStatus"), ["Issue"] = S(f, "Issue"), ["Suggest"] = S(f, "Suggest"),
                ["Likes"] = S(f, "Likes") ?? "", ["FeedbackFrom"] = "byApp",
                ["CreatedOn"] = S(f, "createdOn") ?? DT(st.Day(f, "createdOffset").AddHours(10)),
                ["FeedbackResponse"] = S(f, "FeedbackResponse") ?? "",
                ["RepliedOn"] = S(f, "repliedOn") ?? (f["repliedOffset"] != null ? DT(st.Day(f, "repliedOffset").AddHours(15)) : null),
                ["attachments"] = S(f, "attachments") ?? ""
            }), "No feedback");
        });
    }

    static JsonNode AgencyRow(Store st, JsonObject link)
    {
        var ag = st.Agency(S(link, "agency"));
        var cg = st.Caregiver(S(link, "caregiver"));
        var name = S(ag, "companyName");
        return new JsonObject
        {
            ["companyName"] = name, ["firstName"] = name, ["caregiverId"] = S(link, "caregiverId"), ["imageUrl"] = S(ag, "imageUrl") ?? "",
            ["clientId"] = S(ag, "clientId"), ["clientIdentifier"] = S(ag, "clientIdentifier"), ["clientLocation"] = S(ag, "city") ?? "",
            ["caregiverIdentifier"] = S(cg, "identifier") ?? S(link, "caregiverId"), ["userType"] = "agency",
            ["contactNo"] = S(Items(ag?["contacts"]).FirstOrDefault(), "contactNo") ?? "",
            ["contactList"] = new JsonArray(Items(ag?["contacts"]).Select(c => (JsonNode)new JsonObject
            {
                ["contactNo"] = S(c, "contactNo"), ["extraString"] = S(c, "extraString"), ["companyName"] = name, ["caregiverId"] = S(link, "caregiverId")
            }).ToArray())
        };
    }
}
