// Stand-in backend (see Program.cs): what is recorded during a visit: care plan and tasks, vitals,
// wellness, nutrition, pain, observations, feeding, medication, alerts, client contacts and the
// facility extras (attendance, notes, daily activities).
using System.Text.Json.Nodes;
using static CareWorker.Server.Api;
using static CareWorker.Server.Store;

namespace CareWorker.Server.Routes;

public static class Visit
{
    static readonly string[] Vitals = { "weight", "highBloodPressure", "lowBloodPressure", "bloodGlucose", "respirations", "pulse", "temperature" };
    static readonly Dictionary<string, string[]> VitalAction = new(StringComparer.OrdinalIgnoreCase)
    {
        ["weight"] = new[] { "weight" }, ["bloodpressure"] = new[] { "highBloodPressure", "lowBloodPressure" }, ["bloodglucose"] = new[] { "bloodGlucose" },
        ["respirations"] = new[] { "respirations" }, ["pulse"] = new[] { "pulse" }, ["temperature"] = new[] { "temperature" },
    };
    static readonly string[] Moods = { "Friends", "TV", "Gaming", "Travel", "Music", "Reading", "Shopping", "Exercise", "EatOut" };
    static readonly string[] Nutrition = { "waterValue", "meal", "coffeeValue", "teaValue", "juiceValue" };
    static readonly string[] Body = { "shoulderR", "shoulderL", "elbowR", "elbowL", "chest", "handR", "handL", "kneeR", "kneeL", "footR", "footL", "back", "hipR", "hipL" };
    static readonly string[] Flags = { "clientFellNoInjury", "clientFellTakenToHospital", "clientConditionHasChanged", "caregiverInjuredWhileAssesstigClient",
        "caregiverInjuredByCombativeClient", "wokenUpToProvaideCare", "clientRequireScheduleChange", "clientIsHospitalized" };

    public static void Map(WebApplication app, Store st)
    {
        // ---- F. care plan and tasks
        app.Post(st, "/CarePlan/getPlanofCareApt", q => Plan(st, q));
        app.Post(st, "/CarePlan/getFacilityPOCare", q => Plan(st, q));

        app.Post(st, "/CareTask/addAllSelectedTask", q =>
        {
            var a = st.FindAppt(q["appointmentId"]);
            var list = q.A("activityList");
            if (a == null || a.IsFacility || list == null) return Fail("Tasks not saved");
            var answers = st.Rec("taskAnswers", a.Id);
            var ids = st.PlanItems(a).Select(i => S(i, "queId")).ToHashSet();
            foreach (var t in Items(list))
            {
                var id = S(t, "activityId");
                if (Blank(id) || !ids.Contains(id) || Blank(S(t, "activityStatus"))) continue;
                answers[id] = new JsonObject { ["status"] = S(t, "activityStatus").Trim().ToLowerInvariant(), ["reason"] = S(t, "activityReason") ?? "", ["isPRN"] = S(t, "isPRN"), ["at"] = DT(DateTime.Now) };
            }
            q.Write();
            return Ok("Tasks saved");
        });

        app.Post(st, "/CareTask/getSelectedCareTask", q =>
        {
            var a = st.FindAppt((q["appointmentIds", "appointmentId"] ?? "").Split(',')[0].Trim());
            var answers = st.Rec("taskAnswers", a?.Id, false);
            if (a == null || answers == null || answers.Count == 0) return Fail("No tasks recorded");
            var items = st.PlanItems(a).ToDictionary(i => S(i, "queId"));
            var acts = answers.Where(kv => items.ContainsKey(kv.Key)).Select(kv => (JsonNode)new JsonObject
            {
                ["activityName"] = S(items[kv.Key], "questions"), ["queId"] = kv.Key, ["activityStatus"] = S(kv.Value as JsonObject, "status"),
                ["activityReason"] = S(kv.Value as JsonObject, "reason") ?? ""
            }).ToArray();
            var last = answers.Select(kv => S(kv.Value as JsonObject, "at")).Max();
            return Ok("Success", new JsonObject { ["careLogList"] = new JsonArray(new JsonObject { ["createdOn"] = last, ["activityList"] = new JsonArray(acts) }) });
        });

        app.Post(st, "/CareTask/getTotalTasks", q =>
        {
            var a = st.FindAppt(q["appointmentId"]);
            if (a == null) return Fail("Appointment not found");
            var t = st.Tasks(a);
            return Ok("Success", new JsonObject { ["appointmentList"] = new JsonArray(new JsonObject { ["totalTask"] = t.total, ["completedTask"] = t.answered }) });
        });

        // ---- G. vitals: one merged record per appointment
        app.Post(st, "/VitalsWS/addShiftVitals", q =>
        {
            var a = st.FindAppt(q["appointmentId"]);
            if (a == null || !VitalAction.TryGetValue(q["actionType"] ?? "", out var fields)) return Fail("Vitals not saved");
            var rec = st.Rec("vitals", a.Id);
            foreach (var f in fields) rec[f] = q[f] ?? "";
            q.Write();
            return Ok("Vitals saved");
        });
        app.Post(st, "/VitalsWS/getShiftVitals", q =>
        {
            var rec = st.Rec("vitals", st.FindAppt(q["appointmentId"])?.Id, false);
            if (rec == null) return Fail("No vitals recorded");
            var o = new JsonObject();
            foreach (var f in Vitals) o[f] = S(rec, f);
            return Ok("Success", new JsonObject { ["dataList"] = new JsonArray(o) });
        });

        // ---- H. wellness (mood, sleep, activities)
        app.Post(st, "/Wellness/getWellnessByAppointment", q =>
        {
            var rec = st.Rec("wellness", st.FindAppt(q["appointmentId"])?.Id, false);
            if (rec == null) return Fail("Nothing recorded");
            var acts = new JsonObject();
            foreach (var m in Moods) acts[m] = S(rec["activities"] as JsonObject, m) ?? "";
            return Ok("Success", new JsonObject
            {
                ["list"] = new JsonArray(new JsonObject { ["sleepQuality"] = S(rec, "sleepQuality") ?? "", ["overAllMood"] = S(rec, "overAllMood") ?? "", ["activityList"] = acts })
            });
        });
        app.Post(st, "/Wellness/addWellnessMood", q =>
        {
            var a = st.FindAppt(q["appointmentId"]);
            if (a == null) return Fail("Not saved");
            var rec = st.Rec("wellness", a.Id);
            foreach (var k in new[] { "sleepQuality", "overAllMood" })
                if (!Blank(q[k])) rec[k] = q[k];
            var names = (q["activity"] ?? "").Split('~'); var vals = (q["activityStatus"] ?? "").Split('~');
            var acts = rec["activities"] as JsonObject ?? (JsonObject)(rec["activities"] = new JsonObject());
            for (int i = 0; i < names.Length && i < vals.Length; i++)
            {
                var m = Moods.FirstOrDefault(x => Eq(x, names[i]));
                if (m != null && !Blank(vals[i])) acts[m] = vals[i].Trim();
            }
            q.Write();
            return Ok("Saved");
        });

        // ---- nutrition counters (absolute values; each route takes only its own field)
        app.Post(st, "/Wellness/getClockOutWater", q =>
        {
            var rec = st.Rec("nutrition", st.FindAppt(q["appointmentId"])?.Id, false);
            if (rec == null) return Fail("Nothing recorded");
            var o = new JsonObject();
            foreach (var f in Nutrition) o[f] = S(rec, f) ?? "0";
            return Ok("Success", new JsonObject { ["list"] = new JsonArray(o) });
        });
        foreach (var (route, field) in new[] { ("addClockOutWater", "waterValue"), ("addClockOutMeal", "meal"), ("addClockOutCoffee", "coffeeValue"), ("addClockOutTea", "teaValue"), ("addClockOutJuice", "juiceValue") })
            app.Post(st, "/Wellness/" + route, q =>
            {
                var a = st.FindAppt(q["appointmentId"]);
                if (a == null || !int.TryParse(q[field], out var n) || n < 0) return Fail("Not saved");
                st.Rec("nutrition", a.Id)[field] = n.ToString();
                q.Write();
                return Ok("Saved");
            });

        // ---- pain map
        app.Post(st, "/Pain/getPain", q =>
        {
            var a = st.FindAppt(q["appointmentId"]);
            var rec = st.Rec("pain", a?.Id, false);
            if (rec == null) return Fail("Nothing recorded");
            var o = new JsonObject { ["patientId"] = S(a.Client, "uuid"), ["createdOn"] = S(rec, "createdOn"), ["activityPainId"] = a.Id };
            foreach (var b in Body) o[b] = S(rec, b) ?? "";
            return Ok("Success", new JsonObject { ["dataList"] = new JsonArray(o) });
        });
        app.Post(st, "/Pain/addPain", q =>
        {
            var a = st.FindAppt(q["appointmentId"]);
            if (a == null) return Fail("Not saved");
            var rec = st.Rec("pain", a.Id);
            foreach (var b in Body) if (q[b] != null) rec[b] = q[b];
            rec["createdOn"] = DT(DateTime.Now);
            q.Write();
            return Ok("Saved");
        });

        // ---- client observations
        app.Post(st, "/ClientObservation/getAllCLO_Questions", q =>
        {
            var answers = st.Rec("observations", st.FindAppt(q["appointmentId"])?.Id, false);
            return List("dataList", st.All("observationQuestions").Select(x => (JsonNode)new JsonObject
            {
                ["careClientObservationQuestionId"] = S(x, "careClientObservationQuestionId"), ["careClientObservationQuestion"] = S(x, "careClientObservationQuestion"),
                ["careClientObservationAnswer"] = S(answers, S(x, "careClientObservationQuestionId")) ?? ""
            }), "No questions");
        });
        app.Post(st, "/ClientObservation/addCLO_Questions", q =>
        {
            var a = st.FindAppt(q["appointmentId"]);
            var list = q.A("careClientObservationQuestionList");
            if (a == null || list == null) return Fail("Not saved");
            var rec = st.Rec("observations", a.Id);
            foreach (var x in Items(list))
            {
                var id = S(x, "careClientObservationQuestionId");
                if (st.Find("observationQuestions", "careClientObservationQuestionId", id) != null) rec[id] = S(x, "careClientObservationAnswer") ?? "";
            }
            q.Write();
            return Ok("Saved");
        });

        // ---- feeding records (upsert by type)
        app.Post(st, "/Feeding/addClientFeedingData", q =>
        {
            var a = st.FindAppt(q["appointmentId"]);
            var list = q.A("list");
            if (a == null || list == null || list.Count == 0) return Fail("Not saved");
            var rec = st.Rec("feeding", a.Id);
            foreach (var x in Items(list))
                if (!Blank(S(x, "type"))) rec[S(x, "type")] = new JsonObject { ["inputValue"] = S(x, "inputValue") ?? "", ["outputValue"] = S(x, "outputValue") ?? "" };
            q.Write();
            return Ok("Saved");
        });
        app.Post(st, "/Feeding/getClientFeedingData", q =>
        {
            var rec = st.Rec("feeding", st.FindAppt(q["appointmentId"])?.Id, false);
            return List("list", (rec ?? new JsonObject()).Select(kv => (JsonNode)new JsonObject
            {
                ["type"] = kv.Key, ["inputValue"] = S(kv.Value as JsonObject, "inputValue"), ["outputValue"] = S(kv.Value as JsonObject, "outputValue")
            }), "Nothing recorded");
        });

        // ---- I. medication
        app.Post(st, "/Medication/getMedication", q =>
        {
            var c = st.Client(q["careClientUUID"]) ?? st.FindAppt(q["appointmentId"])?.Client;
            return List("list", Items(c?["medications"]).Select(m =>
            {
                var o = Pick(m, "medicationId", "typeOfMedication", "dosage", "numberOfPills", "amount", "amountUnit", "frequency", "instructions", "timeofDay", "route");
                o["careClientUUID"] = S(c, "uuid"); o["status"] = "Active";
                return (JsonNode)o;
            }), "No medication found");
        });
        app.Post(st, "/Medication/getGivenMedication", q =>
        {
            var rec = st.Rec("givenMedication", st.FindAppt(q["appointmentId"])?.Id, false);
            return List("list", (rec ?? new JsonObject()).Select(kv => (JsonNode)new JsonObject { ["medicationId"] = kv.Key, ["medicineGivenTime"] = S(kv.Value) }), "Nothing given");
        });
        app.Post(st, "/Medication/addMedication", q =>
        {
            var a = st.FindAppt(q["appointmentId"]);
            var id = q["medicationId"];
            if (a == null || a.Client == null || !Items(a.Client["medications"]).Any(m => Eq(S(m, "medicationId"), id)))
                return Fail("Medication not found for this visit");
            st.Rec("givenMedication", a.Id)[id] = DT(ParseDateTime(q["medicineGivenTime"]) ?? DateTime.Now);
            q.Write();
            return Ok("Medication recorded");
        });
        app.Post(st, "/Medication/deleteMedication", q =>
        {
            var rec = st.Rec("givenMedication", st.FindAppt(q["appointmentId"])?.Id, false);
            var id = q["medicationId"];
            if (rec == null || id == null || !rec.ContainsKey(id)) return Fail("This medication was not recorded");
            rec.Remove(id);
            q.Write();
            return Ok("Medication record removed");
        });

        // ---- J. shift alerts and client contacts
        app.Post(st, "/Alerts/getClientsShiftAlerts", q =>
        {
            var rec = st.Rec("alerts", st.FindAppt(q["appointmentId"])?.Id, false);
            if (rec == null) return Fail("No alerts");
            var o = new JsonObject { ["notes"] = S(rec, "notes") ?? "" };
            foreach (var f in Flags) { o[f] = S(rec, f); o[f + "Notes"] = S(rec, f + "Notes"); }
            return Ok("Success", new JsonObject { ["dataList"] = new JsonArray(o) });
        });
        app.Post(st, "/Alerts/addClientsShiftAlerts", q => AddAlerts(st, q));
        app.Post(st, "/Alerts/addCaregiverAlerts", q => AddAlerts(st, q));

        app.Post(st, "/CareClient/getEmergencyContacts", q =>
            List("list", Items(st.Client(q["careClientUUID", "uuid"])?["emergencyContacts"]).Select(x => Copy(x)), "No emergency contacts"));
        app.Post(st, "/CareClient/getPhysicians", q =>
            List("list", Items(st.Client(q["uuid", "careClientUUID"])?["physicians"]).Select(x => Copy(x)), "No physicians"));

        // ---- K. facility extras
        app.Post(st, "/Facility/addClientsPresence", q =>
        {
            var a = st.FindAppt(q["appointmentId"]);
            var att = q["isAttend"];
            if (a == null || a.Kind != "facclient" || (att != "yes" && att != "no")) return Fail("Attendance not saved");
            var rec = st.Rec("attendance", a.Id);
            rec["isAttend"] = att; rec["reason"] = att == "no" ? q["reason"] ?? "" : "";
            q.Write();
            return Ok("Attendance saved");
        });
        app.Post(st, "/Facility/getClientNotes", q =>
        {
            var a = st.FindAppt(q["appointmentID"]);
            return List("dataList", Items(st.Obj("facilityNotes")[a?.Id ?? ""]).Select(n => (JsonNode)new JsonObject { ["notes"] = S(n, "notes"), ["createdOn"] = S(n, "at") }), "No notes");
        });
        app.Post(st, "/Facility/addClientNotes", q =>
        {
            var a = st.FindAppt(q["appointmentID"]);
            if (a == null || Blank(q["notes"])) return Fail("Notes not saved");
            var notes = st.Obj("facilityNotes")[a.Id] as JsonArray ?? (JsonArray)(st.Obj("facilityNotes")[a.Id] = new JsonArray());
            notes.Add(new JsonObject { ["notes"] = q["notes"], ["at"] = DT(DateTime.Now) });
            q.Write();
            return Ok("Notes saved");
        });
        app.Post(st, "/Facility/getDailyActivities", q =>
        {
            var rec = st.Rec("activityAnswers", st.FindAppt(q["appointmentId"])?.Id, false);
            var r = List("dataList", st.All("dailyActivities").Select(x => (JsonNode)new JsonObject
            {
                ["Id"] = S(x, "Id"), ["DailyActivity"] = S(x, "DailyActivity"), ["answer"] = S(rec?["answers"] as JsonObject, S(x, "Id")) ?? "", ["dailyActivitesId"] = S(x, "Id")
            }), "No activities");
            r["dailyNotes"] = S(rec, "dailyNotes") ?? "";
            return r;
        });
        app.Post(st, "/Facility/addDailyActivities", q =>
        {
            var a = st.FindAppt(q["appointmentId"]);
            if (a == null) return Fail("Not saved");
            var rec = st.Rec("activityAnswers", a.Id);
            var answers = rec["answers"] as JsonObject ?? (JsonObject)(rec["answers"] = new JsonObject());
            foreach (var x in Items(q.A("dailyActivitiesList")))
            {
                var id = S(x, "dailyActivitesId") ?? S(x, "Id");
                if (st.Find("dailyActivities", "Id", id) != null && S(x, "answer") is string ans) answers[id] = ans;
            }
            if (q["dailyNotes"] != null) rec["dailyNotes"] = q["dailyNotes"];
            q.Write();
            return Ok("Saved");
        });
    }

    /// <summary>Care-plan rows of the appointment's client, with the recorded answer.</summary>
    public static IEnumerable<JsonNode> PlanRows(Store st, Appt a)
    {
        var answers = st.Rec("taskAnswers", a?.Id, false);
        var created = a?.Shift != null ? D(st.Day(a.Shift)) : D(st.Today);
        return st.PlanItems(a).Select(i =>
        {
            var o = Pick(i, "queId", "questions", "type", "subCatId", "subCategory", "category", "PRN", "notes");
            o["answer"] = S(answers?[S(i, "queId")] as JsonObject, "status") ?? "";
            o["createdOn"] = created; o["isActive"] = "yes"; o["isActiveIn"] = "yes";
            return (JsonNode)o;
        });
    }

    static JsonNode Plan(Store st, Req q)
    {
        var a = st.FindAppt(q["appointmentId"]);
        if (a == null || a.Client == null)
        {
            var c = st.Client(q["patientId"]);
            if (c == null) return Fail("No care plan");
            a = new Appt { Id = q["appointmentId"], Kind = "regular", Client = c };
        }
        var rows = PlanRows(st, a).ToArray();
        if (rows.Length == 0) return Fail("No care plan");
        return Ok("Success", new JsonObject { ["notes"] = S(a.Client["carePlan"] as JsonObject, "notes") ?? "", ["servicesListBOList"] = new JsonArray(rows) });
    }

    static JsonNode AddAlerts(Store st, Req q)
    {
        var a = st.FindAppt(q["appointmentId"]);
        if (a == null) return Fail("Alerts not saved");
        var rec = st.Rec("alerts", a.Id);
        foreach (var f in Flags)
        {
            if (q[f] == "yes") rec[f] = "yes";
            if (q[f + "Notes"] != null) rec[f + "Notes"] = q[f + "Notes"];
        }
        if (q["notes"] != null) rec["notes"] = q["notes"];
        rec["caregiver"] = q["caregiverUUID"];
        q.Write();
        return Ok("Alerts saved");
    }
}
