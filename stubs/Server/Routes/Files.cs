// Stand-in backend (see Program.cs): the blob store (what BlobContainer uploads to and
// Constants.blobImgURI points at), the live-location store (a Firebase Realtime Database under
// /cglocation/UUID.json in the original) with its sign-in, the geocoder the Xamarin.Essentials stand-in
// asks, and the distance matrix the live-location posts ask for their ETA.
using System.Text.Json.Nodes;
using static CareWorker.Server.Store;

namespace CareWorker.Server.Routes;

public static class Files
{
    public static void Map(WebApplication app, Store st)
    {
        var blobs = Path.Combine(st.DataDir, "blobs");
        var locations = Path.Combine(st.DataDir, "cglocation");
        Directory.CreateDirectory(blobs);
        Directory.CreateDirectory(locations);

        // ---- blobs: bytes kept as sent
        app.MapPut("/blobs/{name}", async (string name, HttpRequest req) =>
        {
            if (!SafeName(name)) return Results.BadRequest();
            using var ms = new MemoryStream();
            await req.Body.CopyToAsync(ms);
            await File.WriteAllBytesAsync(Path.Combine(blobs, name), ms.ToArray());
            Console.WriteLine($"PUT /blobs/{name} ({ms.Length} bytes)");
            return Results.Created("/blobs/" + name, null);
        });
        app.MapGet("/blobs/{name}", (string name) =>
        {
            var path = Path.Combine(blobs, name);
            if (!SafeName(name) || !File.Exists(path)) return Results.NotFound();
            return Results.File(path, Path.GetExtension(name).ToLowerInvariant() switch
            {
                ".jpg" or ".jpeg" => "image/jpeg", ".png" => "image/png", ".pdf" => "application/pdf", ".mp3" => "audio/mpeg",
                ".m4a" or ".aac" => "audio/aac", ".wav" => "audio/wav", ".3gp" => "audio/3gpp", _ => "application/octet-stream"
            });
        });

        // ---- live locations: POST adds a child under a generated key (answer {"name": key}),
        // DELETE removes the document.
        app.MapMethods("/cglocation/{file}", new[] { "POST", "DELETE" }, async (string file, HttpContext ctx) =>
        {
            var id = file.EndsWith(".json", StringComparison.OrdinalIgnoreCase) ? file[..^5] : file;
            if (!SafeName(id)) return Results.BadRequest();
            var path = Path.Combine(locations, id + ".json");
            string body;
            using (var sr = new StreamReader(ctx.Request.Body)) body = await sr.ReadToEndAsync();
            var method = ctx.Request.Method;
            Console.WriteLine($"{method} /cglocation/{id}.json");
            lock (st)
            {
                JsonNode doc = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) : null;
                if (method == "DELETE")
                {
                    File.Delete(path);
                    return Results.Text("null", "application/json");
                }
                JsonNode sent;
                try { sent = JsonNode.Parse(string.IsNullOrWhiteSpace(body) ? "null" : body); }
                catch (System.Text.Json.JsonException) { return Results.BadRequest(new { error = "Invalid data; couldn't parse JSON object." }); }
                var obj = doc as JsonObject ?? new JsonObject();
                // A Firebase push key is 20 characters built from the time and random characters;
                // here the key is "-", the UTC ticks in hex and the store's next id, so keys
                // differ from Firebase's in length and form.
                var key = "-" + DateTime.UtcNow.Ticks.ToString("x") + st.NextId();
                obj[key] = sent;
                File.WriteAllText(path, obj.ToJsonString());
                return Results.Text(new JsonObject { ["name"] = key }.ToJsonString(), "application/json");
            }
        });

        // ---- geocoding from the seeded addresses (clients, facilities)
        app.MapGet("/geocode", (string address) =>
        {
            var hits = new JsonArray();
            if (!string.IsNullOrWhiteSpace(address))
            {
                var text = Normalize(address);
                var seen = new HashSet<string>();
                lock (st)
                    foreach (var p in st.All("clients").Concat(st.All("facilityShifts")))
                    {
                        var street = Normalize(S(p, "address")); var full = Normalize(st.FullAddress(p));
                        if (string.IsNullOrEmpty(street) || !(full.Contains(text) || text.Contains(street))) continue;
                        if (!double.TryParse(S(p, "latitude"), System.Globalization.NumberStyles.Float, Inv, out var lat) ||
                            !double.TryParse(S(p, "longitude"), System.Globalization.NumberStyles.Float, Inv, out var lon)) continue;
                        if (seen.Add(lat + "," + lon)) hits.Add(new JsonObject { ["latitude"] = lat, ["longitude"] = lon });
                    }
            }
            Console.WriteLine($"GET /geocode?address={address} -> {hits.Count}");
            return Results.Text(hits.ToJsonString(), "application/json");
        });

        // ---- distance matrix (Google's Distance Matrix API in the original): the straight-line distance
        // between each origin and destination ("lat,lon", '|' between points), driven at 30 mph
        app.MapGet("/maps/api/distancematrix/json", (string origins, string destinations, string units) =>
        {
            var rows = new JsonArray();
            foreach (var from in (origins ?? "").Split('|'))
            {
                var elements = new JsonArray();
                foreach (var to in (destinations ?? "").Split('|'))
                {
                    // Google's service also geocodes place names; here only "lat,lon" points are
                    // read, and any other origin or destination gives a NOT_FOUND element.
                    if (!(LatLon(from) is double[] a) || !(LatLon(to) is double[] b)) { elements.Add(new JsonObject { ["status"] = "NOT_FOUND" }); continue; }
                    double metres = Shifts.Miles(a[0], a[1], b[0], b[1]) * 1609.344; int seconds = (int)Math.Round(metres / 13.4112);
                    int mins = Math.Max(1, (int)Math.Round(seconds / 60.0)), hrs = mins / 60, m = mins % 60;
                    string time = (hrs > 0 ? hrs + (hrs == 1 ? " hour " : " hours ") : "") + (m > 0 || hrs == 0 ? m + (m == 1 ? " min" : " mins") : "");
                    string dist = units == "imperial" ? (metres / 1609.344).ToString("0.0", Inv) + " mi" : (metres / 1000).ToString("0.0", Inv) + " km";
                    elements.Add(new JsonObject { ["distance"] = new JsonObject { ["text"] = dist, ["value"] = (int)Math.Round(metres) },
                        ["duration"] = new JsonObject { ["text"] = time.Trim(), ["value"] = seconds }, ["status"] = "OK" });
                }
                rows.Add(new JsonObject { ["elements"] = elements });
            }
            Console.WriteLine($"GET /maps/api/distancematrix/json?origins={origins}&destinations={destinations}");
            // Google's reply also lists origin_addresses and destination_addresses, which this one
            // leaves out.
            return Results.Text(new JsonObject { ["rows"] = rows, ["status"] = origins == null || destinations == null ? "INVALID_REQUEST" : "OK" }.ToJsonString(), "application/json");
        });

        // ---- sign-in to the live-location store (Firebase Auth's verifyPassword in the original): a new token
        app.MapPost("/identitytoolkit/v3/relyingparty/verifyPassword", async (HttpRequest req) =>
        {
            var body = await JsonNode.ParseAsync(req.Body);
            var email = S(body?["email"]);
            Console.WriteLine($"POST /identitytoolkit/v3/relyingparty/verifyPassword ({email})");
            if (string.IsNullOrWhiteSpace(email) || string.IsNullOrWhiteSpace(S(body?["password"])))
                return Results.BadRequest(new { error = new { code = 400, message = "INVALID_PASSWORD" } });
            // Firebase Auth checks the password and answers with a signed ID token, a localId and
            // a refreshToken; here any non-blank email and password pass, and the token is random
            // base64 with neither of the other two fields.
            return Results.Json(new { kind = "identitytoolkit#VerifyPasswordResponse", email, registered = true,
                idToken = Convert.ToBase64String(Guid.NewGuid().ToByteArray()), expiresIn = "3600" });
        });
    }

    static double[] LatLon(string s) => s?.Split(',') is { Length: 2 } p && double.TryParse(p[0], System.Globalization.NumberStyles.Float, Inv, out var lat)
        && double.TryParse(p[1], System.Globalization.NumberStyles.Float, Inv, out var lon) ? new[] { lat, lon } : null;
    static bool SafeName(string name) => !string.IsNullOrWhiteSpace(name) && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && name != "." && name != "..";
    static string Normalize(string s) => string.Join(" ", (s ?? "").ToLowerInvariant().Replace(",", " ").Split(' ', StringSplitOptions.RemoveEmptyEntries));
}
