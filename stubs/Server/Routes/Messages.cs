// Stand-in backend (see Program.cs): messages, task reminders, availability / unavailability and
// the care circle (the care-circle routes answer by HTTP status, with no ResponseCode).
using System.Text.Json.Nodes;
using static CareWorker.Server.Api;
using static CareWorker.Server.Store;

namespace CareWorker.Server.Routes;

public static class Messages
{
    static readonly string[] Week = { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };

    public static void Map(WebApplication app, Store st)
    {
        // ---- L. messages: the inbox is seeded, the outbox is what compose wrote
        app.Post(st, "/Messages/showInboxOutboxMsgs", q =>
        {
            var cg = q.Cg;
            bool outbox = Eq(q["boxType"], "Outbox");
            var rows = st.All(outbox ? "outbox" : "messages").Where(m => cg != null && Eq(S(m, "caregiver"), S(cg, "uuid")) && m["deleted"] == null)
                .Select(m => (m, at: Sent(st, m))).OrderByDescending(x => x.at)
                .Select(x => (JsonNode)Row(st, x.m, x.at, cg));
            return List("messageList", rows, "No messages");
        });

        app.Post(st, "/Messages/showMessageDetails", q =>
        {
            bool outbox = Eq(q["boxType"], "Outbox");
            var m = st.Find(outbox ? "outbox" : "messages", "messageId", q["messageId"]);
            if (m == null || m["deleted"] != null) return Fail("Message not found");
            var urls = (m["attachments"] as JsonArray)?.Select(S).Where(u => !Blank(u)).ToList() ?? new List<string>();
            var att = new JsonArray();
            if (outbox) foreach (var u in urls) att.Add(new JsonObject { ["url"] = u });
            else if (urls.Count > 0) // the inbox's url is a JSON text of [{"url": ...}]
                att.Add(new JsonObject { ["url"] = new JsonArray(urls.Select(u => (JsonNode)new JsonObject { ["url"] = u }).ToArray()).ToJsonString() });
            return Ok("Success", new JsonObject
            {
                ["dataList"] = new JsonArray(new JsonObject
                {
                    ["messageId"] = S(m, "messageId"), ["messageTitle"] = S(m, "messageTitle"), ["message"] = S(m, "message"),
                    ["createdOn"] = DT(Sent(st, m)), ["boxType"] = outbox ? "Outbox" : "Inbox", ["photoUrl"] = urls.FirstOrDefault() ?? "",
                    ["messageAttachment"] = att
                })
            });
        });

        app.Post(st, "/Messages/messageStatus", q =>
        {
            var m = st.Find("messages", "messageId", q["messageId"]);
            if (m == null || m["deleted"] != null) return Fail("Message not found");
            m["isView"] = "Read";
            q.Write();
            return Ok("Message marked as read");
        });

        app.Post(st, "/Messages/deleteMessages", q =>
        {
            var box = Eq(q["type"], "outbox") ? "outbox" : "messages";
            int n = 0;
            foreach (var x in Items(q.A("messageIdList")))
                if (st.Find(box, "messageId", S(x, "messageId")) is JsonObject m && m["deleted"] == null) { m["deleted"] = DT(DateTime.Now); n++; }
            if (n == 0) return Fail("No message deleted");
            q.Write();
            return Ok(n + " message(s) deleted");
        });

        app.Post(st, "/Messages/composeMessagesWithAttachments", q =>
        {
            var link = st.Link(q["clientLocationId"]);
            var cg = link != null ? st.Caregiver(S(link, "caregiver")) : q.Cg;
            var ag = link != null ? st.Agency(S(link, "agency")) : st.Find("agencies", "clientId", q["patientId", "sendBy"]);
            if (cg == null || ag == null || Blank(q["message"])) return Fail("Message not sent");
            var att = new JsonArray();
            foreach (var u in new[] { q["attachment"], q["photoUrl"] }.Where(u => !Blank(u)).Distinct()) att.Add(u);
            st.Arr("outbox").Add(new JsonObject
            {
                ["messageId"] = "out-" + st.NextId(), ["caregiver"] = S(cg, "uuid"), ["agency"] = S(ag, "id"),
                ["messageTitle"] = q["messageTitle"] ?? "", ["message"] = q["message"], ["sentOn"] = DT(DateTime.Now), ["isView"] = "Read", ["attachments"] = att
            });
            q.Write();
            return Ok("Message sent", new JsonObject { ["EmployeeUniqueId"] = S(cg, "uuid") });
        });

        // ---- M. task reminders
        app.Post(st, "/Reminders/getRemindersTask", q =>
        {
            var cg = q.Cg;
            return List("dataList", st.All("reminders").Where(r => cg != null && Eq(S(r, "caregiver"), S(cg, "uuid")))
                .Select(r => (JsonNode)new JsonObject
                {
                    ["taskId"] = S(r, "taskId"), ["taskName"] = S(r, "taskName"), ["agencyName"] = S(st.Agency(S(r, "agency")), "companyName"),
                    ["createdOn"] = DT(st.Day(r) + Time(S(r, "time"))), ["taskStatus"] = S(r, "taskStatus")
                }), "No reminders");
        });
        app.Post(st, "/Reminders/addRemindersTask", q =>
        {
            var r = st.Find("reminders", "taskId", q["id", "taskId"]);
            if (r == null || Blank(q["taskStatus"])) return Fail("Reminder not updated");
            r["taskStatus"] = q["taskStatus"].Trim().ToLowerInvariant(); // the app writes "Completed" and checks "completed"
            r["reason"] = q["reason"] ?? "";
            q.Write();
            return Ok("Reminder updated");
        });

        // ---- N. availability, per agency caregiverId and weekday
        app.Post(st, "/Availability/getAvailability", q =>
        {
            var rec = st.Rec("availability", q["caregiverUUID"], false);
            return List("dataList", Week.Select((d, i) => (d, i)).Where(x => rec?[x.d] is JsonArray a && a.Count > 0).Select(x => (JsonNode)new JsonObject
            {
                ["Days"] = x.d, ["dayId"] = (x.i + 1).ToString(), ["Timing"] = Copy(rec[x.d])
            }), "No availability");
        });
        app.Post(st, "/Availability/addAvailability", q =>
        {
            var link = st.Link(q["caregiverUUID"]);
            var days = Items(q.A("weekDays")).Select(d => Week.FirstOrDefault(w => Eq(w, S(d, "days")))).Where(d => d != null).ToList();
            var from = Time(q["startTime"]); var to = Time(q["endTime"]);
            if (link == null || days.Count == 0 || to <= from) return Fail("Availability not saved");
            var rec = st.Rec("availability", S(link, "caregiverId"));
            foreach (var d in days)
            {
                var arr = rec[d] as JsonArray ?? (JsonArray)(rec[d] = new JsonArray());
                if (Items(arr).Any(t => Time(S(t, "StartTime")) < to && Time(S(t, "EndTime")) > from)) return Fail("Overlaps an existing time on " + d);
                arr.Add(new JsonObject { ["StartTime"] = from.ToString(@"hh\:mm\:ss"), ["EndTime"] = to.ToString(@"hh\:mm\:ss") });
            }
            q.Write();
            return Ok("Availability saved");
        });
        app.Post(st, "/Availability/deleteAvailability", q =>
        {
            var rec = st.Rec("availability", q["caregiverUUID"], false);
            var id = q["daysId", "dayId"];
            var day = int.TryParse(id, out var n) && n >= 1 && n <= 7 ? Week[n - 1] : Week.FirstOrDefault(w => Eq(w, id));
            if (rec == null || day == null || rec[day] == null) return Fail("Nothing to delete");
            rec.Remove(day);
            q.Write();
            return Ok("Availability deleted");
        });

        // ---- unavailability periods
        app.Post(st, "/Unavailability/getUnavailabilityByApp", q =>
        {
            var cg = q.Cg;
            var from = ParseDate(q["fromDate"]) ?? st.Today;
            var to = ParseDate(q["toDate", "endDate"]) ?? from;
            var names = string.Join(", ", st.Links(cg).Select(l => S(st.Agency(S(l, "agency")), "companyName")));
            return List("dataList", st.All("unavailability").Where(u => cg != null && Eq(S(u, "caregiver"), S(cg, "uuid")))
                .Where(u => ParseDateTime(S(u, "start")).Value.Date <= to && ParseDateTime(S(u, "end")).Value.Date >= from)
                .Select(u =>
                {
                    var a = ParseDateTime(S(u, "start")).Value; var b = ParseDateTime(S(u, "end")).Value;
                    return (JsonNode)new JsonObject
                    {
                        ["id"] = S(u, "id"), ["Id"] = S(u, "id"), ["employeeUUID"] = S(cg, "uuid"), ["startDate"] = DT(a), ["endDate"] = DT(b),
                        ["startTime"] = a.ToString("HH:mm", Inv), ["endTime"] = b.ToString("HH:mm", Inv), ["agencyName"] = names, ["CompanyName"] = names
                    };
                }), "No unavailability");
        });
        app.Post(st, "/Unavailability/addUnavailabilityByApp", q =>
        {
            var cg = q.Cg;
            var a = ParseDateTime(q["StartDate"]); var b = ParseDateTime(q["EndDate"]);
            if (cg == null || a == null || b == null || b <= a) return Fail("Unavailability not saved");
            // a clash: a shift of the caregiver in the period, not cancelled and not done
            var clash = st.All("shifts").Concat(st.All("facilityShifts")).Where(s => Eq(S(s, "caregiver"), S(cg, "uuid")) && S(s, "status") != "Cancel"
                    && !st.IsDone(S(s, "appointmentId") ?? S(s, "facilityShiftId")))
                .Where(s => { var s0 = st.Day(s) + Time(S(s, "startTime")); var s1 = s0.AddHours(ShiftHours(s)); return s0 < b && s1 > a; })
                .Select(s => s["client"] != null ? st.Client(S(s, "client")) : new JsonObject { ["firstName"] = S(s, "name"), ["lastName"] = "" })
                .Select(c => (JsonNode)new JsonObject { ["FirstName"] = S(c, "firstName"), ["LastName"] = S(c, "lastName") }).ToArray();
            if (clash.Length > 0) return R("109", "The period overlaps scheduled shifts", new JsonObject { ["dataList"] = new JsonArray(clash) });
            st.Arr("unavailability").Add(new JsonObject
            {
                ["id"] = "un-" + st.NextId(), ["caregiver"] = S(cg, "uuid"), ["start"] = DT(a.Value), ["end"] = DT(b.Value), ["note"] = q["Note"] ?? "", ["reason"] = q["Reson"] ?? ""
            });
            q.Write();
            return Ok("Unavailability saved");
        });
        app.Post(st, "/Unavailability/deleteUnavailability", q =>
        {
            var u = st.Find("unavailability", "id", q["unavailabilityId"]);
            if (u == null) return Fail("Not found");
            st.Arr("unavailability").Remove(u);
            q.Write();
            return Ok("Unavailability deleted");
        });

        // ---- P. care circle (HTTP status only)
        app.Post(st, "/CareCircle/getCgConnections", q =>
        {
            var cg = q.Cg;
            var rows = Items(st.Root["careCircle"]?["connections"]).Where(c => cg != null && Eq(S(c, "caregiver"), S(cg, "uuid")))
                .Select(c => (JsonNode)Pick(c, "FirstName", "LastName", "MobileNo", "EmailId", "clientImageUrl", "CareClientConnectUUID")).ToArray();
            if (rows.Length == 0) q.Status = 404;
            return new JsonObject { ["responseMessage"] = rows.Length > 0 ? "Success" : "No connections", ["dataList"] = new JsonArray(rows) };
        });
        app.Post(st, "/CareCircle/getCgSentRequests", q =>
        {
            var cg = q.Cg;
            var rows = st.All("sentRequests").Where(r => cg != null && Eq(S(r, "caregiver"), S(cg, "uuid"))).Select(r =>
            {
                var o = Pick(r, "RequestPersonFirstName", "RequestPersonLastName", "RequestPersonEmailId", "RequestPersonMobileNo", "RequestStatus", "RequestDate");
                o["RequestId"] = r["RequestId"].GetValue<int>();
                if (r["dayOffset"] != null) o["RequestDate"] = D(st.Day(r));
                return (JsonNode)o;
            }).ToArray();
            if (rows.Length == 0) q.Status = 404;
            return new JsonObject { ["responseMessage"] = rows.Length > 0 ? "Success" : "No requests", ["dataList"] = new JsonArray(rows) };
        });
        app.Post(st, "/CareCircle/getCgReceivedRequests", q =>
        {
            var cg = q.Cg;
            var rows = Items(st.Root["careCircle"]?["receivedRequests"]).Where(r => cg != null && Eq(S(r, "caregiver"), S(cg, "uuid"))).Select(r => (JsonNode)new JsonObject
            {
                ["RequestId"] = r["RequestId"].GetValue<int>(), ["FirstName"] = S(r, "FirstName"), ["LastName"] = S(r, "LastName"),
                ["RequestStatus"] = S(r, "RequestStatus"), ["RequestReceiveDate"] = D(st.Day(r))
            }).Concat(st.All("sentRequests").Where(r => cg != null && Names(r, cg)).Select(r =>
            {
                // a request another caregiver sent naming the caller's phone or email, with the sender's name
                var from = st.Caregiver(S(r, "caregiver"));
                return (JsonNode)new JsonObject
                {
                    ["RequestId"] = r["RequestId"].GetValue<int>(), ["FirstName"] = S(from, "firstName"), ["LastName"] = S(from, "lastName"),
                    ["RequestStatus"] = S(r, "RequestStatus"), ["RequestReceiveDate"] = r["dayOffset"] != null ? D(st.Day(r)) : S(r, "RequestDate")
                };
            })).ToArray();
            if (rows.Length == 0) q.Status = 404;
            return new JsonObject { ["responseMessage"] = rows.Length > 0 ? "Success" : "No requests", ["dataList"] = new JsonArray(rows) };
        });
        app.Post(st, "/CareCircle/deleteCgSentRequest", q =>
        {
            var cg = q.Cg;
            var r = st.All("sentRequests").FirstOrDefault(x => S(x, "RequestId") == q["requestId"] && cg != null && Eq(S(x, "caregiver"), S(cg, "uuid")));
            if (r == null) { q.Status = 404; return new JsonObject { ["responseMessage"] = "Request not found" }; }
            st.Arr("sentRequests").Remove(r);
            q.Write();
            return new JsonObject { ["responseMessage"] = "Request deleted" };
        });
        app.Post(st, "/CareCircle/sendCgRequest", q =>
        {
            var cg = q.Cg;
            if (cg == null) { q.Status = 404; return new JsonObject { ["responseMessage"] = "Unknown caregiver" }; }
            JsonObject person;
            if (Eq(q["requestType"], "appuser"))
            {
                var u = Items(st.Root["careCircle"]?["appUsers"]).FirstOrDefault(x => Eq(S(x, "UUID"), q["careClientUUID"]));
                if (u == null) { q.Status = 404; return new JsonObject { ["responseMessage"] = "User not found" }; }
                person = new JsonObject { ["RequestPersonFirstName"] = S(u, "FirstName"), ["RequestPersonLastName"] = S(u, "LastName"),
                    ["RequestPersonEmailId"] = S(u, "EmailId") ?? "", ["RequestPersonMobileNo"] = S(u, "MobileNo") ?? "", ["appUser"] = S(u, "UUID") };
            }
            else
            {
                if (Blank(q["requestPersonFirstName"]) || (Blank(q["requestPersonEmailId"]) && Blank(q["requestPersonMobileNo"])))
                { q.Status = 500; return new JsonObject { ["responseMessage"] = "Name and email or mobile number are required" }; }
                person = new JsonObject { ["RequestPersonFirstName"] = q["requestPersonFirstName"], ["RequestPersonLastName"] = q["requestPersonLastName"] ?? "",
                    ["RequestPersonEmailId"] = q["requestPersonEmailId"] ?? "", ["RequestPersonMobileNo"] = q["requestPersonMobileNo"] ?? "", ["countryCode"] = q["countryCode"] ?? "" };
            }
            person["RequestId"] = st.NextId(); person["caregiver"] = S(cg, "uuid"); person["RequestStatus"] = "Pending"; person["RequestDate"] = D(DateTime.Today);
            st.Arr("sentRequests").Add(person);
            q.Write();
            return new JsonObject { ["responseMessage"] = "Request sent", ["RequestId"] = person["RequestId"].GetValue<int>() };
        });
        app.Post(st, "/CareCircle/getGardaLorUsers", q =>
        {
            var cg = q.Cg;
            var asked = st.All("sentRequests").Where(r => cg != null && Eq(S(r, "caregiver"), S(cg, "uuid"))).Select(r => S(r, "appUser")).ToHashSet();
            var rows = Items(st.Root["careCircle"]?["appUsers"]).Where(u => !asked.Contains(S(u, "UUID")))
                .Select(u => (JsonNode)Pick(u, "UUID", "FirstName", "LastName", "ImageUrl")).ToArray();
            if (rows.Length == 0) q.Status = 404;
            return new JsonObject { ["responseMessage"] = rows.Length > 0 ? "Success" : "No caregiver available", ["dataList"] = new JsonArray(rows) };
        });
    }

    /// <summary>Whether a sent request names the caregiver by phone or email.</summary>
    static bool Names(JsonObject r, JsonObject cg) =>
        (!Blank(S(r, "RequestPersonMobileNo")) && Eq(Req.Digits(S(r, "RequestPersonMobileNo")), S(cg, "mobilePhone")))
        || (!Blank(S(r, "RequestPersonEmailId")) && Eq(S(r, "RequestPersonEmailId"), S(cg, "email")));

    static DateTime Sent(Store st, JsonObject m) => ParseDateTime(S(m, "sentOn")) ?? st.Day(m) + Time(S(m, "time"));

    static JsonObject Row(Store st, JsonObject m, DateTime at, JsonObject cg)
    {
        var ag = st.Agency(S(m, "agency"));
        var link = st.Links(cg).FirstOrDefault(l => Eq(S(l, "agency"), S(ag, "id")));
        return new JsonObject
        {
            ["messageId"] = S(m, "messageId"), ["messageTitle"] = S(m, "messageTitle"), ["message"] = S(m, "message"),
            ["fromIdentifier"] = S(ag, "clientIdentifier"), ["patientId"] = S(ag, "clientId"), ["patientIdentifier"] = S(cg, "identifier") ?? S(link, "caregiverId"),
            ["clientLocationId"] = S(link, "caregiverId"), ["companyName"] = S(ag, "companyName"), ["senderName"] = S(ag, "companyName"),
            ["contactNo"] = S(Items(ag?["contacts"]).FirstOrDefault(), "contactNo") ?? "", ["logoImage"] = S(ag, "imageUrl") ?? "",
            ["createdOn"] = DT(at), ["time"] = at.ToString("hh:mm tt", Inv), ["isView"] = S(m, "isView") ?? "Unread", ["messageFrom"] = "agency", ["userType"] = "agency"
        };
    }
}
