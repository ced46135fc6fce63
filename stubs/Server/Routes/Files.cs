// Stand-in backend (see Program.cs): the blob store (what BlobContainer uploads to and
// Constants.blobImgURI points at), the live-location store (a Firebase Realtime Database under
// /cglocation/UUID.json in the original) and the geocoder the Xamarin.Essentials stand-in asks.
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
    }

    static bool SafeName(string name) => !string.IsNullOrWhiteSpace(name) && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && name != "." && name != "..";
    static string Normalize(string s) => string.Join(" ", (s ?? "").ToLowerInvariant().Replace(",", " ").Split(' ', StringSplitOptions.RemoveEmptyEntries));
}
