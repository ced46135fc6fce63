using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

// Each test runs the backend and the app as programs; a few at a time keep the machine responsive.
[assembly: Xunit.CollectionBehavior(MaxParallelThreads = 3)]

namespace CareWorker.Tests
{
    /// <summary>Finds the repository and the built programs.</summary>
    static class Repo
    {
        public static readonly string Root = FindRoot();

        static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "CareWorker.sln"))) dir = dir.Parent;
            return dir?.FullName ?? throw new InvalidOperationException("CareWorker.sln not found");
        }

        public static string Built(string project, string dll)
        {
            var config = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)).Parent.Name;
            return Path.Combine(Root, project, "bin", config, "net10.0", dll);
        }

        public static string NewFolder()
        {
            var path = Path.Combine(Path.GetTempPath(), "cw-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }
    }

    /// <summary>The backend stand-in, started on a free loopback port with its own data folder.</summary>
    sealed class Backend : IDisposable
    {
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();
        public string BaseUrl { get; }
        public string DataDir { get; } = Repo.NewFolder();

        public Backend()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            BaseUrl = "http://127.0.0.1:" + port;
            var start = new ProcessStartInfo("dotnet")
            {
                WorkingDirectory = Path.Combine(Repo.Root, "stubs", "Server"),
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            start.ArgumentList.Add(Repo.Built("stubs/Server", "CareWorker.Server.dll"));
            start.ArgumentList.Add("--urls");
            start.ArgumentList.Add(BaseUrl);
            start.Environment["CAREWORKER_SERVER_DATA"] = DataDir;
            process = Process.Start(start);
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            using (var client = new HttpClient())
            {
                var until = DateTime.UtcNow.AddSeconds(30);
                while (true)
                {
                    try
                    {
                        client.GetAsync(BaseUrl + "/geocode?address=x").Result.EnsureSuccessStatusCode();
                        break;
                    }
                    catch when (DateTime.UtcNow < until && !process.HasExited) { Thread.Sleep(200); }
                }
            }
        }

        public string Output { get { lock (output) return output.ToString(); } }

        /// <summary>The server's stored state (state.json in its data folder).</summary>
        public JsonNode State => JsonNode.Parse(File.ReadAllText(Path.Combine(DataDir, "state.json")));

        /// <summary>A caregiver as the server stores it.</summary>
        public JsonObject Caregiver(string uuid) =>
            State["caregivers"].AsArray().OfType<JsonObject>().Single(c => (string)c["uuid"] == uuid);

        /// <summary>The last one-time code the SMS gateway stand-in printed, waiting for it.</summary>
        public string Otp(string phone = "\\d+")
        {
            var until = DateTime.UtcNow.AddSeconds(30);
            while (DateTime.UtcNow < until)
            {
                var codes = Regex.Matches(Output, "OTP for " + phone + ": (\\d{6})");
                if (codes.Count > 0) return codes[codes.Count - 1].Groups[1].Value;
                Thread.Sleep(100);
            }
            throw new TimeoutException("no OTP printed for " + phone + "\n" + Output);
        }

        /// <summary>Posts a JSON body to a route, as the app does, and returns the answer.</summary>
        public string Post(string route, string json)
        {
            using (var client = new HttpClient())
                return client.PostAsync(BaseUrl + route, new StringContent(json, Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
        }

        public void Dispose()
        {
            try { process.Kill(true); } catch { }
            process.WaitForExit(5000);
        }
    }

    /// <summary>
    /// One run of the app through the launcher: each command is written to its standard input in turn; a
    /// command holding {otp} waits for the code the backend printed. Screens[i] is what was printed after
    /// the i-th command (Screens[0]: after the start).
    /// </summary>
    sealed class AppRun
    {
        public string Transcript { get; }
        public List<string> Screens { get; } = new List<string>();

        AppRun(string transcript)
        {
            Transcript = transcript;
            var parts = Regex.Split(transcript, @"^> .*$", RegexOptions.Multiline);
            Screens.AddRange(parts);
        }

        /// <summary>The screen printed after the last command.</summary>
        public string Last => Screens[Screens.Count - 1];

        /// <summary>The screen printed after the last run of the command.</summary>
        public string After(string command)
        {
            int at = Transcript.LastIndexOf("> " + command + "\n", StringComparison.Ordinal);
            if (at < 0) throw new ArgumentException("command not run: " + command + "\n" + Transcript);
            int start = Transcript.IndexOf('\n', at) + 1;
            var next = Regex.Match(Transcript.Substring(start), @"^> ", RegexOptions.Multiline);
            return next.Success ? Transcript.Substring(start, next.Index) : Transcript.Substring(start);
        }

        /// <summary>The seeded caregiver's sign-in from a fresh install: phone, code, new PIN 1234, unlock;
        /// it lands on today's shifts.</summary>
        public static readonly string[] SignIn =
        {
            "wait 4", "tap Login", "type phoneEntry 5551234567", "toggle checkBox", "tap Btn_Register",
            "type otpEntry {otp}", "tap Btn_Confirm", "type Entry_Password 1234", "tap Save", "type pinView 1234",
        };

        /// <summary>From today's shifts: clock in to apt-3001 (Whitfield, Eleanor) at the client's seeded
        /// position; lands on HomeWellness.</summary>
        public static readonly string[] ClockInHome =
            { "location 39.7990 -89.6440", "tap Clock-In", "toggle clockIn_Check", "tap btnClockIn", "answer OK" };

        /// <summary>From today's shifts: clock in to the facility shift fac-4001 (Maple Grove); lands on its clients.</summary>
        public static readonly string[] ClockInFacility =
            { "location 39.7680 -89.6810", "tap 19", "toggle clockIn_Check", "tap btnClockIn", "answer OK" };

        /// <summary>The app's stored settings (settings.json in its data folder).</summary>
        public static JsonObject Settings(string dataDir) =>
            JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "settings.json"))).AsObject();

        /// <summary>Signs in on a fresh data folder, then runs the commands.</summary>
        public static AppRun SignedIn(Backend backend, params string[] commands)
        {
            return Start(backend, Repo.NewFolder(), SignIn.Concat(commands).ToArray());
        }

        public static AppRun Start(Backend backend, string dataDir, params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            start.ArgumentList.Add(Repo.Built("stubs/Launcher", "Launcher.dll"));
            start.Environment["CAREWORKER_BASE_URL"] = backend?.BaseUrl ?? "http://127.0.0.1:9";
            start.Environment["CAREWORKER_DATA"] = dataDir;
            var output = new StringBuilder();
            using (var process = Process.Start(start))
            {
                process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
                process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                foreach (var command in commands)
                {
                    var line = command;
                    if (line.Contains("{otp}"))
                        line = line.Replace("{otp}", backend.Otp());
                    process.StandardInput.WriteLine(line);
                    process.StandardInput.Flush();
                }
                process.StandardInput.Close();
                if (!process.WaitForExit(600000))
                {
                    process.Kill(true);
                    throw new TimeoutException("the launcher did not end:\n" + output);
                }
                process.WaitForExit();
            }
            return new AppRun(output.ToString());
        }
    }
}
