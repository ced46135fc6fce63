// Stands in for the agency's backend, the web service the CareWorker app reaches through
// Constants.baseUrl + Constants.<route> (the real one, "stagingapi", cannot be had here). It also
// stands in for the blob store that BlobContainer uploads to (Constants.blobImgURI = base + "/blobs/"),
// for the live-location database (base + "/cglocation/UUID.json", a Firebase Realtime Database in the
// original) with its sign-in (Firebase Auth), for the geocoding service that the Xamarin.Essentials
// stand-in asks (GET /geocode) and for the distance matrix (Google's) the live-location posts ask.
// Every app route is a POST taking JSON or form bodies and answering in the app's conventions
// ("ResponseCode" "102" success, "104" failure / nothing found, business failures with HTTP 200).
// State: one JSON document (seed.json on first start, then every write) in CAREWORKER_SERVER_DATA,
// default "data" beside the content root (stubs/Server/data under `dotnet run`). Delete it to reset.
// Start: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080
using CareWorker.Server;
using CareWorker.Server.Routes;

var builder = WebApplication.CreateBuilder(args);
string dataDir = Environment.GetEnvironmentVariable("CAREWORKER_SERVER_DATA");
if (string.IsNullOrWhiteSpace(dataDir))
    dataDir = Path.Combine(builder.Environment.ContentRootPath, "data");
string seedDir = File.Exists(Path.Combine(builder.Environment.ContentRootPath, "seed.json"))
    ? builder.Environment.ContentRootPath : AppContext.BaseDirectory;

var store = new Store(dataDir, seedDir);
var app = builder.Build();

Login.Map(app, store);
Shifts.Map(app, store);
Visit.Map(app, store);
Messages.Map(app, store);
Files.Map(app, store);

Console.WriteLine($"CareWorker backend stand-in: data in {store.DataDir}" + (store.Seeded ? " (seeded now)" : ""));
app.Run();
