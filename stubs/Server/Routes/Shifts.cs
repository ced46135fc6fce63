// Stand-in backend (see Program.cs): shift lists, calendar, facility clients, past visits, drive,
// open shifts, clock-in / clock-out and the visit close-out (miles, expenses, signatures).
using System.Text.Json.Nodes;
using static CareWorker.Server.Api;
using static CareWorker.Server.Store;

namespace CareWorker.Server.Routes;

public static class Shifts
{
    public static void Map(WebApplication app, Store st)
    {
        // ---- D. shift lists
        app.Post(st, "/Shift/getShiftInformations", q =>
        {
            var cg = q.Cg;
            var day = ParseDate(q["fromDate"]) ?? st.Today;
            return List("list", Mine(st, cg).Where(a => Covers(st, a.Shift, day, day)).Select(a => (JsonNode)Model(st, a)), "No shifts found");
        });

        app.Post(st, "/Shift/getAllCaregiverShiftForApp", q =>
        {
            var from = ParseDate(q["fromDate"]) ?? new DateTime(st.Today.Year, st.Today.Month, 1);
            var to = ParseDate(q["toDate", "endDate"]) ?? from.AddMonths(1).AddDays(-1);
            return List("list", Mine(st, q.Cg).Where(a => Covers(st, a.Shift, from, to)).Select(a => (JsonNode)Model(st, a)), "No appointments found");
        });

        app.Post(st, "/Shift/getAllFacilityClients", q =>
        {
            var a = st.FindAppt(q["facilityShiftId", "facilityId"]);
            if (a == null || !a.IsFacility) return Fail("No clients found");
            return List("list", st.FacilityRows(a.Shift).Select(r => (JsonNode)Model(st, r)), "No clients found");
        });

        // ---- past visits
        app.Post(st, "/Shift/getPreviousShiftDetail", q =>
        {
            var a = st.FindAppt(q["appointmentId"]);
            var ci = st.CheckIn(a?.Id);
            if (a == null || !st.IsDone(a.Id)) return Fail("No completed visit");
            return Ok("Success", new JsonObject
            {
                ["list"] = new JsonArray(new JsonObject
                {
                    ["careClientName"] = a.Client != null ? LastFirst(a.Client) : S(a.Shift, "name"), ["checkInTime"] = S(ci, "checkInTime"),
                    ["checkOutTime"] = S(ci, "checkOutTime"), ["rating"] = S(a.Shift, "rating") ?? "", ["isCaregiverSign"] = Signed(st, a.Id)
                })
            });
        });

        app.Post(st, "/Shift/signatureTask", q =>
        {
            var a = st.FindAppt(q["appointmentId"]);
            var answers = st.Rec("taskAnswers", a?.Id, false);
            var acts = st.PlanItems(a).Where(i => S(i, "type") == "T").Select(i =>
            {
                var ans = answers?[S(i, "queId")] as JsonObject;
                if (ans == null && !Blank(S(i, "PRN"))) return null;
                return (JsonNode)new JsonObject
                {
                    ["activityName"] = S(i, "questions"), ["serviceId"] = S(i, "queId"), ["activityMapId"] = S(i, "subCatId"),
                    ["activityStatus"] = S(ans, "status") ?? "no", ["activityReason"] = ans != null ? S(ans, "reason") ?? "" : "Not done"
                };
            }).Where(n => n != null).ToArray();
            if (a == null || acts.Length == 0) return Fail("No tasks");
            return Ok("Success", new JsonObject
            {
                ["appointmentList"] = new JsonArray(new JsonObject { ["appointmentId"] = a.Id, ["status"] = Status(st, a), ["activityList"] = new JsonArray(acts) })
            });
        });

        app.Post(st, "/Shift/addPastSignature", q =>
        {
            var a = st.FindAppt(q["appointmentId", "facilityId"]);
            if (a == null || Blank(q["signatureUrl"]) || st.CheckIn(a.Id) == null) return Fail("Signature not saved");
            var rec = st.Rec("closeOut", a.Id);
            rec["signatureUrl"] = q["signatureUrl"];
            q.Write();
            return Ok("Signature saved");
        });

        // ---- drive: the same body starts and stops, so the server toggles per appointment
        app.Post(st, "/Drive/updateDriveStatus", q => Drive(st, q, q["appointmentId", "facilityShiftId"]));
        app.Post(st, "/Drive/updateFacilityDriveStatus", q => Drive(st, q, q["facilityShiftId", "facilityId", "appointmentId"]));

        // ---- open shifts
        app.Post(st, "/OpenShift/getOpenShiftByEmail", q =>
        {
            var cg = q.Cg;
            var agencies = st.Links(cg).Select(l => S(l, "agency")).ToList();
            return List("list", st.All("openShifts").Where(o => agencies.Contains(S(o, "agency")) && st.Day(o, "toDayOffset") >= st.Today).Select(o =>
            {
                var c = st.Client(S(o, "client"));
                return (JsonNode)new JsonObject
                {
                    ["appointmentId"] = S(o, "appointmentId"), ["clientIdentifier"] = S(c, "clientIdentifier"), ["caregiverUUID"] = S(cg, "uuid"),
                    ["careClientName"] = Name(c), ["clientName"] = S(st.Agency(S(o, "agency")), "companyName"),
                    ["fromDate"] = D(st.Day(o)), ["toDate"] = D(st.Day(o, "toDayOffset")), ["startTime"] = S(o, "startTime"), ["endTime"] = S(o, "endTime"),
                    ["address"] = st.FullAddress(c), ["shiftType"] = S(o, "shiftType") ?? "regular", ["bonus"] = S(o, "bonus") ?? "", ["rating"] = S(o, "rating") ?? "",
                    ["isActive"] = st.Rec("openShiftApplications", S(o, "appointmentId"), false) == null ? "false" : "true"
                };
            }), "No open shifts");
        });

        app.Post(st, "/OpenShift/getOpenShiftDataByAptId", q =>
        {
            var o = st.Find("openShifts", "appointmentId", q["appointmentId"]);
            if (o == null) return Fail("Open shift not found");
            var c = st.Client(S(o, "client"));
            return Ok("Success", new JsonObject
            {
                ["list"] = new JsonArray(new JsonObject
                {
                    ["fromDate"] = D(st.Day(o)), ["toDate"] = D(st.Day(o, "toDayOffset")), ["startTime"] = S(o, "startTime"), ["endTime"] = S(o, "endTime"),
                    ["allergies"] = S(c, "allergies") ?? "", ["pets"] = S(c, "pets") ?? "", ["bonus"] = S(o, "bonus") ?? "",
                    ["latitude"] = S(c, "latitude") ?? "", ["longitude"] = S(c, "longitude") ?? "", ["address"] = S(c, "address"), ["cityAddress"] = S(c, "city") ?? "",
                    ["clientName"] = Name(c)
                })
            });
        });

        app.Post(st, "/OpenShift/shiftBroadcast", q =>
        {
            var o = st.Find("openShifts", "appointmentId", q["appointmentId"]);
            var cg = q.Cg;
            if (o == null || cg == null) return Fail("Open shift not found");
            if (st.Day(o, "toDayOffset") < st.Today) return Fail("This shift is over");
            if (st.Rec("openShiftApplications", S(o, "appointmentId"), false) != null) return Fail("Already applied");
            var rec = st.Rec("openShiftApplications", S(o, "appointmentId"));
            rec["caregiver"] = S(cg, "uuid"); rec["appliedOn"] = DT(DateTime.Now);
            q.Write();
            return Ok("Applied for the shift");
        });

        // ---- E. clock-in / clock-out
        app.Post(st, "/PatientCheckIn/isCheckedIn", q => ClockStatus(st, q["appointmentId", "facilityId"]));
        app.Post(st, "/PatientCheckIn/isFacilityCheckedIn", q => ClockStatus(st, q["facilityId", "appointmentId"]));
        app.Post(st, "/PatientCheckIn/checkIn", q => ClockIn(st, q, q["appointmentId"], false));
        app.Post(st, "/PatientCheckIn/facilityCheckIn", q => ClockIn(st, q, q["facilityId", "appointmentId"], true));
        app.Post(st, "/PatientCheckIn/logCheckIn", q => Log(st, q));
        app.Post(st, "/PatientCheckIn/logCheckOut", q => Log(st, q));
        app.Post(st, "/PatientCheckIn/checkOut", q => ClockOut(st, q, q["appointmentId"], q["checkInId"]));
        app.Post(st, "/PatientCheckIn/fecilityCheckOut", q => ClockOut(st, q, q["facilityId", "appointmentId"], q["checkInId"]));
        app.Post(st, "/PatientCheckIn/getClockOutFinalList", q => FinalList(st, st.FindAppt(q["appointmentId"])));
        app.Post(st, "/PatientCheckIn/getFacilityShiftSummary", q => FinalList(st, st.FindAppt(q["facilityId", "appointmentId"])));

        // ---- close-out: signatures, miles, expenses
        app.Post(st, "/Appointment/addSignatureAndMiles", q => Signature(st, q, q["appointmentId"]));
        app.Post(st, "/Appointment/addFacilitySignature", q => Signature(st, q, q["facilityId", "appointmentId"]));
        app.Post(st, "/Appointment/addServiceExpenses", q => Expenses(st, q, q["appointmentId"], true));
        app.Post(st, "/Appointment/addFacilityServiceExpenses", q => Expenses(st, q, q["facilityId", "appointmentId"], false));
    }

    /// <summary>The caregiver's regular and facility shifts.</summary>
    static IEnumerable<Appt> Mine(Store st, JsonObject cg)
    {
        if (cg == null) yield break;
        var id = S(cg, "uuid");
        foreach (var s in st.All("shifts").Where(s => Eq(S(s, "caregiver"), id)))
            yield return st.FindAppt(S(s, "appointmentId"));
        foreach (var f in st.All("facilityShifts").Where(s => Eq(S(s, "caregiver"), id)))
            yield return st.FindAppt(S(f, "facilityShiftId"));
    }
    static bool Covers(Store st, JsonObject s, DateTime from, DateTime to) =>
        st.Day(s) <= to && (s["toDayOffset"] != null ? st.Day(s, "toDayOffset") : st.Day(s)) >= from;

    static string Status(Store st, Appt a) =>
        st.IsDone(a.Kind == "facclient" ? S(a.Shift, "facilityShiftId") : a.Id) ? "Complete" : S(a.Shift, "status") ?? "Pending";
    static string Signed(Store st, string id) => Blank(S(st.Rec("closeOut", id, false), "signatureUrl")) ? "no" : "yes";

    /// <summary>The app's ShiftDetailsModel for a regular shift, a facility shift or a facility client's appointment.
    /// isFacility is null except on the facility shift itself.</summary>
    public static JsonObject Model(Store st, Appt a)
    {
        var s = a.Shift; var c = a.Client; var ag = a.Agency;
        var cg = st.Caregiver(a.Cg);
        var ci = st.CheckIn(a.IsFacility || a.Kind == "regular" ? a.Id : S(s, "facilityShiftId"));
        var drive = st.Rec("drive", a.Kind == "facclient" ? S(s, "facilityShiftId") : a.Id, false);
        var tasks = st.Tasks(a);
        var place = c ?? s;
        var att = st.Rec("attendance", a.Id, false);
        var from = st.Day(s); var to = s["toDayOffset"] != null ? st.Day(s, "toDayOffset") : from;
        return new JsonObject
        {
            ["appointmentId"] = a.Id, ["shiftId"] = a.Id, ["status"] = Status(st, a), ["cancelBy"] = S(s, "cancelBy"),
            ["careClientName"] = c != null ? LastFirst(c) : S(s, "name"), ["uuid"] = c != null ? S(c, "uuid") : S(s, "facilityUUID"),
            ["clientIdentifier"] = S(c, "clientIdentifier") ?? "", ["clientLocation"] = S(place, "clientLocation"),
            ["imgUrl"] = S(c, "imgUrl") ?? "", ["careClientHomePhone"] = S(c, "homePhone") ?? "", ["careClientMobilePhone"] = S(c, "mobilePhone") ?? "",
            ["fromDate"] = D(from), ["toDate"] = D(to), ["startTime"] = S(s, "startTime"), ["endTime"] = S(s, "endTime"), ["recurrence"] = "",
            ["address"] = st.FullAddress(place), ["latitude"] = S(place, "latitude"), ["longitude"] = S(place, "longitude"),
            ["clientName"] = S(ag, "companyName"), ["agencyContactNo"] = S(Items(ag?["contacts"]).FirstOrDefault(), "contactNo") ?? "",
            ["loginUUID"] = S(ag, "id"), ["caregiverUUID"] = S(cg, "uuid"), ["caregiverName"] = Name(cg), ["caregiverImageUrl"] = S(cg, "imgURL") ?? "",
            ["totalTask"] = tasks.total.ToString(), ["completeTask"] = tasks.answered.ToString(),
            ["isFacility"] = a.IsFacility ? "yes" : null,
            ["facilityShiftId"] = a.Kind == "regular" ? null : S(s, "facilityShiftId"), ["facilityUUID"] = a.Kind == "regular" ? null : S(s, "facilityUUID"),
            ["patientDeviceToken"] = "", ["patientDeviceType"] = "",
            ["geoFenceRadiusForClockIn"] = S(s, "geoFenceRadiusForClockIn") ?? "0.5", ["clockInOutMinuteLimit"] = S(s, "clockInOutMinuteLimit") ?? "30",
            ["isAttend"] = S(att, "isAttend") ?? "", ["isAttendReason"] = S(att, "reason") ?? "",
            ["readyTodriveStatus"] = S(drive, "status") ?? "", ["readyToDriveDistance"] = drive?["total"]?.GetValue<double>() ?? 0,
            ["isVitalReceive"] = S(c, "isVitalReceive") ?? "yes",
            ["isClockedIn"] = ci != null && ci["checkOutTime"] == null,
            ["checkInTime"] = S(ci, "checkInTime"), ["checkOutTime"] = S(ci, "checkOutTime"),
            ["carePlanNotes"] = S(c?["carePlan"] as JsonObject, "notes") ?? "",
            ["taskList"] = a.Kind == "facclient" ? new JsonArray(Visit.PlanRows(st, a).ToArray()) : null,
            ["notes"] = S(s, "notes") ?? ""
        };
    }

    static JsonNode Drive(Store st, Req q, string id)
    {
        var a = st.FindAppt(id);
        if (a == null || a.Kind == "facclient") return Fail("Appointment not found");
        double.TryParse(q["latitude"], System.Globalization.NumberStyles.Float, Inv, out var lat);
        double.TryParse(q["longitude"], System.Globalization.NumberStyles.Float, Inv, out var lon);
        var d = st.Rec("drive", a.Id);
        q.Write();
        if (S(d, "status") != "DriveIn")
        {
            d["status"] = "DriveIn"; d["startLat"] = lat; d["startLon"] = lon; d["startedAt"] = DT(DateTime.Now);
            d["total"] ??= 0.0;
            return Ok("Drive started", new JsonObject { ["distance"] = "0", ["timeDiff"] = "0 min" });
        }
        double miles = Miles(d["startLat"].GetValue<double>(), d["startLon"].GetValue<double>(), lat, lon);
        var mins = (int)Math.Round((DateTime.Now - (ParseDateTime(S(d, "startedAt")) ?? DateTime.Now)).TotalMinutes);
        d["status"] = "DriveOut"; d["total"] = Math.Round(d["total"].GetValue<double>() + miles, 2);
        return Ok("Drive stopped", new JsonObject { ["distance"] = Num(miles), ["timeDiff"] = mins + " min" });
    }
    internal static double Miles(double lat1, double lon1, double lat2, double lon2)
    {
        double r = 3958.8, dLat = (lat2 - lat1) * Math.PI / 180, dLon = (lon2 - lon1) * Math.PI / 180;
        double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1 * Math.PI / 180) * Math.Cos(lat2 * Math.PI / 180) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
        return 2 * r * Math.Asin(Math.Min(1, Math.Sqrt(h)));
    }

    static JsonNode ClockStatus(Store st, string id)
    {
        var a = st.FindAppt(id);
        var ci = st.CheckIn(a?.Id);
        if (ci == null) return Fail("Not clocked in");
        return Ok("Clocked in", new JsonObject
        {
            ["checkInId"] = S(ci, "checkInId"), ["checkInTime"] = S(ci, "checkInTime"), ["checkOutTime"] = S(ci, "checkOutTime"),
            ["isCaregiverSign"] = Signed(st, a.Id)
        });
    }

    static JsonNode ClockIn(Store st, Req q, string id, bool facility)
    {
        var a = st.FindAppt(id);
        if (a == null || (facility ? !a.IsFacility : a.Kind != "regular")) return Fail("Appointment not found");
        if (S(a.Shift, "status") == "Cancel") return Fail("This shift was cancelled");
        if (st.IsDone(a.Id)) return Fail("This visit is already complete");
        var ci = st.CheckIn(a.Id);
        if (ci == null)
        {
            ci = st.Rec("checkIns", a.Id);
            ci["checkInId"] = "ci-" + st.NextId();
            ci["checkInTime"] = DT(ParseDateTime(q["checkInTime"]) ?? DateTime.Now);
            ci["checkOutTime"] = null;
            ci["inLatitude"] = q["inLatitude"] ?? ""; ci["inLongitude"] = q["inLongitude"] ?? "";
            ci["clockInOverRule"] = q["clockInOverRule"] ?? "no"; ci["checkedBy"] = q["checkedBy"] ?? "";
            ci["caregiver"] = a.Cg;
            q.Write();
        }
        return Ok("Clocked in", new JsonObject { ["checkInId"] = S(ci, "checkInId"), ["checkInTime"] = S(ci, "checkInTime"), ["checkOutTime"] = null });
    }

    static JsonNode ClockOut(Store st, Req q, string id, string checkInId)
    {
        var a = st.FindAppt(id);
        if (a == null && !Blank(checkInId))
        {
            var key = st.Obj("checkIns").FirstOrDefault(kv => Eq(S(kv.Value as JsonObject, "checkInId"), checkInId)).Key;
            a = st.FindAppt(key);
        }
        if (a == null || !st.IsOpen(a.Id)) return new JsonObject { ["responseCode"] = "104", ["responseMessage"] = "No open clock-in for this visit" };
        var ci = st.CheckIn(a.Id);
        var outTime = ParseDateTime(q["checkOutTime"]) ?? DateTime.Now;
        ci["checkOutTime"] = DT(outTime);
        ci["outLatitude"] = q["outLatitude"] ?? ""; ci["outLongitude"] = q["outLongitude"] ?? "";
        ci["clockOutOverRule"] = q["clockOutOverRule"] ?? "no";
        var drive = st.Rec("drive", a.Id, false);
        if (drive != null) drive["status"] = "DriveOut";
        q.Write();
        return new JsonObject { ["responseCode"] = "102", ["responseMessage"] = "Clocked out", ["checkInTime"] = outTime.ToString("hh:mm tt", Inv) };
    }

    static JsonNode Log(Store st, Req q)
    {
        st.Arr("clockLog").Add(new JsonObject
        {
            ["at"] = DT(DateTime.Now), ["appointmentId"] = q["appointmentId"], ["caregiver"] = q["patientId"], ["status"] = q["clockInStatus"],
            ["latitude"] = q["latitude"], ["longitude"] = q["longitude"]
        });
        q.Write();
        return Ok("Logged");
    }

    static JsonNode FinalList(Store st, Appt a)
    {
        if (a == null || st.CheckIn(a.Id) == null)
            return new JsonArray(new JsonObject { ["responseCode"] = "104", ["responseMessage"] = "Not clocked in", ["miles"] = "", ["reason"] = "" });
        var c = st.Rec("closeOut", a.Id, false);
        var t = st.Tasks(a);
        return new JsonArray(new JsonObject
        {
            ["responseCode"] = "102", ["responseMessage"] = "Success", ["totalComplete"] = t.yes.ToString(), ["totalIncomplete"] = t.no.ToString(),
            ["miles"] = S(c, "miles") ?? "", ["reason"] = S(c, "reason") ?? "", ["comments"] = S(c, "comments") ?? "", ["workSafe"] = S(c, "workSafe") ?? "",
            ["expenses"] = S(c, "expenses") ?? "", ["signatureUrl"] = S(c, "signatureUrl") ?? ""
        });
    }

    static JsonNode Signature(Store st, Req q, string id)
    {
        var a = st.FindAppt(id);
        if (a == null || a.Kind == "facclient" || st.CheckIn(a.Id) == null) return Fail("Signature not saved");
        var c = st.Rec("closeOut", a.Id);
        foreach (var (k, none) in new[] { ("signatureUrl", "No Sign"), ("clientSignatureUrl", "No Sign"), ("clientAudioSignatureUrl", "No Voice Url") })
            if (!Blank(q[k]) && q[k] != none) c[k] = q[k];
        if (!Blank(q["miles"])) c["miles"] = q["miles"];
        q.Write();
        return Ok("Signature saved");
    }

    static JsonNode Expenses(Store st, Req q, string id, bool checkTasks)
    {
        var a = st.FindAppt(id);
        if (a == null || a.Kind == "facclient") return R("105", "Appointment not found");
        if (checkTasks) { var t = st.Tasks(a); if (t.answered < t.total) return Fail("Please complete all tasks first"); }
        var c = st.Rec("closeOut", a.Id);
        foreach (var k in new[] { "expenses", "comments", "workSafe", "miles", "reason" })
            c[k] = q[k] ?? "";
        q.Write();
        return Ok("Saved");
    }
}
