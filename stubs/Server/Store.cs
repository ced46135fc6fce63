// Stand-in backend (see Program.cs): the state store, the request helper and the route helper.
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.WebUtilities;

namespace CareWorker.Server;

/// <summary>The whole state: seed data plus every write, one JSON document in DataDir/state.json.</summary>
public sealed class Store
{
    public readonly string DataDir;
    public readonly JsonObject Root;
    public readonly bool Seeded;
    /// <summary>The day the server started; seed dayOffsets count from it.</summary>
    public readonly DateTime Today = DateTime.Today;
    readonly string statePath;
    public static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static readonly JsonSerializerOptions Pretty = new() { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public Store(string dataDir, string seedDir)
    {
        DataDir = Path.GetFullPath(dataDir);
        Directory.CreateDirectory(DataDir);
        statePath = Path.Combine(DataDir, "state.json");
        if (File.Exists(statePath))
            Root = JsonNode.Parse(File.ReadAllText(statePath)).AsObject();
        else
        {
            Root = JsonNode.Parse(File.ReadAllText(Path.Combine(seedDir, "seed.json"))).AsObject();
            Root["counter"] = 10000; // generated ids stay clear of the seeded ones
            // seeded clock-ins (past visits) give HH:mm times on their dayOffset
            foreach (var ci in Obj("checkIns").Select(kv => kv.Value).OfType<JsonObject>().Where(c => c["dayOffset"] != null))
                foreach (var k in new[] { "checkInTime", "checkOutTime" })
                    ci[k] = DT(Day(ci) + Time(S(ci, k)));
            var blobs = Path.Combine(DataDir, "blobs");
            Directory.CreateDirectory(blobs);
            var seedBlobs = Path.Combine(seedDir, "seed-blobs");
            if (Directory.Exists(seedBlobs))
                foreach (var f in Directory.GetFiles(seedBlobs))
                    File.Copy(f, Path.Combine(blobs, Path.GetFileName(f)), true);
            Seeded = true;
            Save();
        }
    }

    public void Save()
    {
        var tmp = statePath + ".tmp";
        File.WriteAllText(tmp, Root.ToJsonString(Pretty));
        File.Move(tmp, statePath, true);
    }

    public int NextId() { int n = (int)Root["counter"] + 1; Root["counter"] = n; return n; }

    // ---- generic access
    public JsonArray Arr(string name) => Root[name] switch
    {
        JsonArray a => a, null => (JsonArray)(Root[name] = new JsonArray()), _ => throw new InvalidOperationException(name + " is not a list")
    };
    public JsonObject Obj(string name) => Root[name] switch
    {
        JsonObject o => o, null => (JsonObject)(Root[name] = new JsonObject()), _ => throw new InvalidOperationException(name + " is not an object")
    };
    /// <summary>The record for key inside section (created when create is set).</summary>
    public JsonObject Rec(string section, string key, bool create = true)
    {
        if (key == null) return null;
        var s = Obj(section);
        if (s[key] is JsonObject o) return o;
        if (!create) return null;
        var n = new JsonObject(); s[key] = n; return n;
    }
    public static IEnumerable<JsonObject> Items(JsonNode arr) => (arr as JsonArray)?.OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>();
    public IEnumerable<JsonObject> All(string name) => Items(Root[name]);
    public JsonObject Find(string arr, string key, string value) =>
        value == null ? null : All(arr).FirstOrDefault(o => Eq(S(o[key]), value));

    public static bool Eq(string a, string b) => a != null && b != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
    public static string S(JsonNode n) => n switch
    {
        null => null,
        JsonValue v when v.TryGetValue<string>(out var s) => s,
        _ => n.ToJsonString()
    };
    public static string S(JsonObject o, string key) => o == null ? null : S(o[key]);
    public static bool Blank(string s) => string.IsNullOrWhiteSpace(s);

    // ---- dates
    /// <summary>Today + the offset under key (falling back to dayOffset, then 0).</summary>
    public DateTime Day(JsonObject o, string key = "dayOffset") =>
        Today.AddDays((o?[key] ?? o?["dayOffset"]) is JsonNode n ? (int)n.GetValue<double>() : 0);
    public static string D(DateTime d) => d.ToString("yyyy-MM-dd", Inv);
    public static string DT(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss", Inv);
    static readonly string[] DateFormats = { "MM-dd-yyyy", "yyyy-MM-dd", "M-d-yyyy", "MM/dd/yyyy", "yyyy/MM/dd", "M/d/yyyy" };
    static readonly string[] DateTimeFormats = {
        "MM-dd-yyyy HH:mm:ss", "MM-dd-yyyy HH:mm", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss.fff", "yyyy-MM-dd HH:mm",
        "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss.FFFFFFFzzz", "M/d/yyyy h:mm:ss tt", "MM/dd/yyyy HH:mm:ss" };
    /// <summary>Request dates come as MM-dd-yyyy or yyyy-MM-dd.</summary>
    public static DateTime? ParseDate(string s)
    {
        if (Blank(s)) return null;
        s = s.Trim();
        if (DateTime.TryParseExact(s.Split(' ')[0], DateFormats, Inv, DateTimeStyles.None, out var d)) return d.Date;
        return DateTime.TryParse(s, Inv, DateTimeStyles.None, out d) ? d.Date : null;
    }
    public static DateTime? ParseDateTime(string s)
    {
        if (Blank(s)) return null;
        s = s.Trim();
        if (DateTime.TryParseExact(s, DateTimeFormats, Inv, DateTimeStyles.None, out var d)) return d;
        if (DateTime.TryParse(s, Inv, DateTimeStyles.None, out d)) return d;
        return DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out d) ? d : null;
    }
    public static TimeSpan Time(string hhmm) => TimeSpan.TryParse(hhmm, Inv, out var t) ? t : TimeSpan.Zero;

    // ---- people and places
    public JsonObject Caregiver(string uuid) => Find("caregivers", "uuid", uuid);
    public JsonObject Agency(string id) => Find("agencies", "id", id);
    public JsonObject Client(string uuid) => Find("clients", "uuid", uuid);
    public JsonObject Link(string caregiverId) => Find("links", "caregiverId", caregiverId);
    public IEnumerable<JsonObject> Links(JsonObject cg) => All("links").Where(l => cg != null && Eq(S(l, "caregiver"), S(cg, "uuid")));
    public static string Name(JsonObject p) => (S(p, "firstName") + " " + S(p, "lastName")).Trim();
    public static string LastFirst(JsonObject p) => S(p, "lastName") + ", " + S(p, "firstName");
    public string FullAddress(JsonObject o) => Blank(S(o, "city")) ? S(o, "address") : S(o, "address") + ", " + S(o, "city");

    // ---- appointments: a regular shift, a facility shift, or one client's appointment in a facility shift
    public sealed class Appt
    {
        public string Id, Kind; // "regular", "facility", "facclient"
        public JsonObject Shift, Row, Client, Agency;
        public string Cg => S(Shift, "caregiver");
        public bool IsFacility => Kind == "facility";
    }
    public Appt FindAppt(string id)
    {
        if (Blank(id)) return null;
        foreach (var s in All("shifts"))
            if (Eq(S(s, "appointmentId"), id))
                return new Appt { Id = S(s, "appointmentId"), Kind = "regular", Shift = s, Client = Client(S(s, "client")), Agency = Agency(S(s, "agency")) };
        foreach (var f in All("facilityShifts"))
        {
            if (Eq(S(f, "facilityShiftId"), id))
                return new Appt { Id = S(f, "facilityShiftId"), Kind = "facility", Shift = f, Agency = Agency(S(f, "agency")) };
            foreach (var r in Items(f["clients"]))
                if (Eq(S(r, "appointmentId"), id))
                    return new Appt { Id = S(r, "appointmentId"), Kind = "facclient", Shift = f, Row = r, Client = Client(S(r, "client")), Agency = Agency(S(f, "agency")) };
        }
        return null;
    }
    public IEnumerable<Appt> FacilityRows(JsonObject fac) =>
        Items(fac?["clients"]).Select(r => new Appt { Id = S(r, "appointmentId"), Kind = "facclient", Shift = fac, Row = r, Client = Client(S(r, "client")), Agency = Agency(S(fac, "agency")) });

    /// <summary>The care-plan items of an appointment's client (empty for none).</summary>
    public IEnumerable<JsonObject> PlanItems(Appt a) => Items(a?.Client?["carePlan"]?["items"]);
    static bool CountsAsTask(JsonObject i) => S(i, "type") == "T" && Blank(S(i, "PRN"));

    /// <summary>Task counts: non-PRN tasks, how many are answered, answered yes, answered no.
    /// A facility shift sums its clients, leaving out those marked absent.</summary>
    public (int total, int answered, int yes, int no) Tasks(Appt a)
    {
        if (a == null) return (0, 0, 0, 0);
        if (a.IsFacility)
        {
            int t = 0, n = 0, y = 0, no = 0;
            foreach (var r in FacilityRows(a.Shift))
            {
                if (S(Rec("attendance", r.Id, false), "isAttend") == "no") continue;
                var c = Tasks(r); t += c.total; n += c.answered; y += c.yes; no += c.no;
            }
            return (t, n, y, no);
        }
        var answers = Rec("taskAnswers", a.Id, false);
        int total = 0, answered = 0, yes = 0, noes = 0;
        foreach (var i in PlanItems(a).Where(CountsAsTask))
        {
            total++;
            var st = S(answers?[S(i, "queId")] as JsonObject, "status");
            if (st == null) continue;
            answered++;
            if (Eq(st, "yes")) yes++; else noes++;
        }
        return (total, answered, yes, noes);
    }

    public JsonObject CheckIn(string id) => Rec("checkIns", id, false);
    public bool IsOpen(string id) { var c = CheckIn(id); return c != null && c["checkOutTime"] == null; }
    public bool IsDone(string id) { var c = CheckIn(id); return c != null && c["checkOutTime"] != null; }

    /// <summary>Hours between two times of a shift (over midnight when the end is earlier).</summary>
    public static double ShiftHours(JsonObject s)
    {
        var h = (Time(S(s, "endTime")) - Time(S(s, "startTime"))).TotalHours;
        return h <= 0 ? h + 24 : h;
    }
    public double WorkedHours(string id)
    {
        var c = CheckIn(id);
        var a = ParseDateTime(S(c, "checkInTime")); var b = ParseDateTime(S(c, "checkOutTime"));
        return a != null && b != null ? Math.Max(0, (b.Value - a.Value).TotalHours) : 0;
    }
    public static string Num(double d) => Math.Round(d, 2).ToString("0.##", Inv);
}

/// <summary>One request: its body (JSON or form, keys case-insensitive) and what the handler sets.</summary>
public sealed class Req
{
    public readonly JsonObject Body;
    public readonly Store St;
    public readonly HttpContext Ctx;
    public int Status = 200;
    public bool Wrote;
    public Req(JsonObject body, Store st, HttpContext ctx) { Body = body; St = st; Ctx = ctx; }

    public string Base => Ctx.Request.Scheme + "://" + Ctx.Request.Host;
    /// <summary>The first of keys that is present, as a string.</summary>
    public string this[params string[] keys]
    {
        get
        {
            foreach (var k in keys)
                if (Body.TryGetPropertyValue(k, out var n) && n != null) return Store.S(n);
            return null;
        }
    }
    public JsonArray A(string key) => Body.TryGetPropertyValue(key, out var n) ? n as JsonArray : null;
    public void Write() => Wrote = true;

    static readonly JsonNodeOptions Ci = new() { PropertyNameCaseInsensitive = true };
    public static async Task<JsonObject> ReadBody(HttpRequest r)
    {
        string text;
        using (var sr = new StreamReader(r.Body)) text = (await sr.ReadToEndAsync()).Trim();
        if (text.StartsWith("{"))
            try { if (JsonNode.Parse(text, Ci) is JsonObject o) return o; } catch (JsonException) { }
        var f = new JsonObject(Ci);
        foreach (var kv in QueryHelpers.ParseQuery(text)) f[kv.Key] = kv.Value.ToString();
        return f;
    }

    /// <summary>The caregiver the request is about: by token, then email, phone, then any caregiver id field.</summary>
    public JsonObject Cg
    {
        get
        {
            var tok = this["jwtToken", "sessionId"];
            if (!Store.Blank(tok) && St.Obj("sessions")[tok] is JsonNode u && St.Caregiver(Store.S(u)) is JsonObject byTok) return byTok;
            foreach (var k in new[] { "emailId", "email", "caregiverEmailId" })
                if (St.Find("caregivers", "email", this[k]) is JsonObject c) return c;
            foreach (var k in new[] { "mobilePhone", "mobileNo" })
                if (St.Find("caregivers", "mobilePhone", Digits(this[k])) is JsonObject c) return c;
            foreach (var k in new[] { "caregiverUUID", "uuid", "loginUUID", "employeeId", "patientId", "createdBy", "updatedBy", "clientUUID", "clientLocationId" })
            {
                var v = this[k];
                if (St.Caregiver(v) is JsonObject c) return c;
                if (St.Link(v) is JsonObject l) return St.Caregiver(Store.S(l, "caregiver"));
            }
            return null;
        }
    }
    public static string Digits(string s) => s == null ? null : new string(s.Where(char.IsDigit).ToArray());
}

/// <summary>Route helpers: every app route is a POST answered with JSON.</summary>
public static class Api
{
    static readonly JsonSerializerOptions Relaxed = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static void Post(this WebApplication app, Store st, string path, Func<Req, JsonNode> handler) =>
        app.MapPost(path, async (HttpContext ctx) =>
        {
            var q = new Req(await Req.ReadBody(ctx.Request), st, ctx);
            JsonNode res;
            lock (st)
            {
                try
                {
                    res = handler(q);
                    if (q.Wrote) st.Save();
                }
                catch (Exception e)
                {   // a request the stand-in cannot handle: a business failure, printed for the developer
                    Console.WriteLine($"POST {ctx.Request.Path} failed: {e}");
                    q.Status = 200;
                    res = R("104", "Server error: " + e.Message);
                }
            }
            var text = (res?.ToJsonString(Relaxed) ?? "null").Replace("{base}", q.Base);
            var code = res is JsonObject o ? Store.S(o["ResponseCode"] ?? o["responseCode"]) : res is JsonArray a && a.Count > 0 ? Store.S(a[0]?["responseCode"]) : null;
            Console.WriteLine($"POST {ctx.Request.Path} -> {q.Status}{(code != null ? " " + code : "")}");
            ctx.Response.StatusCode = q.Status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            await ctx.Response.WriteAsync(text);
        });

    /// <summary>{ResponseCode, ResponseMessage, ...extra}.</summary>
    public static JsonObject R(string code, string message, JsonObject extra = null)
    {
        var o = new JsonObject { ["ResponseCode"] = code, ["ResponseMessage"] = message };
        if (extra != null)
            foreach (var kv in extra.ToList()) { extra.Remove(kv.Key); o[kv.Key] = kv.Value; }
        return o;
    }
    public static JsonObject Ok(string message = "Success", JsonObject extra = null) => R("102", message, extra);
    public static JsonObject Fail(string message) => R("104", message);
    /// <summary>102 with the list under key when it has items, else 104.</summary>
    public static JsonObject List(string key, IEnumerable<JsonNode> items, string none = "No data found")
    {
        var arr = new JsonArray(items.ToArray());
        return arr.Count > 0 ? Ok("Success", new JsonObject { [key] = arr }) : R("104", none, new JsonObject { [key] = new JsonArray() });
    }
    public static JsonNode Copy(JsonNode n) => n?.DeepClone();
    /// <summary>A copy of o with the listed keys only (absent keys become "").</summary>
    public static JsonObject Pick(JsonObject o, params string[] keys)
    {
        var r = new JsonObject();
        foreach (var k in keys) r[k] = o?[k]?.DeepClone() ?? JsonValue.Create("");
        return r;
    }
}
