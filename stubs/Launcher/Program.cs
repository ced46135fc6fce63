// Stands in for the Android OS's part: starts the MainLauncher activity (CareWorker.Droid.MainActivity), runs its
// lifecycle, pumps the UI thread and shows the app as a text screen that commands on standard input drive.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using CareWorker.Host;
using Xamarin.Forms;

namespace CareWorker.Launcher
{
    /// <summary>A wrong command or reference: printed as one "error:" line.</summary>
    sealed class CommandError : Exception
    {
        public CommandError(string message) : base(message) { }
    }

    static class Program
    {
        static int Main(string[] args)
        {
            Console.OutputEncoding = new UTF8Encoding(false);
            UiQueue.Attach();
            var launcher = new Launcher();
            return launcher.Run(Console.In);
        }
    }

    sealed class Launcher
    {
        Android.App.Activity _activity;
        bool _inBackground;
        readonly TimeSpan _idleMax = TimeSpan.FromSeconds(30);
        readonly Commands _commands;

        public Launcher()
        {
            _commands = new Commands(this);
        }

        public bool InBackground => _inBackground;

        public int Run(TextReader input)
        {
            Guard(() =>
            {
                _activity = new CareWorker.Droid.MainActivity();
                _activity.PerformCreate(null);
                _activity.PerformStart();
                _activity.PerformResume();
            });
            Show();

            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                try
                {
                    string l;
                    while ((l = input.ReadLine()) != null) lines.Add(l);
                }
                catch { }
                lines.CompleteAdding();
            }) { IsBackground = true, Name = "stdin" };
            reader.Start();

            while (true)
            {
                string line = NextLine(lines);
                if (line == null) break;
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                if (_commands.IsQuit(line)) break;
                Guard(() => _commands.Execute(line));
                Show();
            }
            return 0;
        }

        /// <summary>Settles, then prints the screen (again after any work that drawing it started, e.g. a view's first layout).</summary>
        void Show()
        {
            Settle();
            Screen screen = null;
            for (int i = 0; i < 3; i++)
            {
                Guard(() => screen = Screen.Capture());
                if (screen == null || !screen.TriggeredWork) break;
                Settle();
            }
            if (_inBackground) Console.WriteLine("(the app is in the background: resume brings it back)");
            screen?.Print();
        }

        /// <summary>Waits for the next input line while keeping the UI thread running (timers and posts go on).</summary>
        string NextLine(BlockingCollection<string> lines)
        {
            while (true)
            {
                if (lines.TryTake(out var line)) return line;
                if (lines.IsCompleted) return null;
                UiQueue.RunPending();
                UiQueue.WaitForWork(TimeSpan.FromMilliseconds(50));
            }
        }

        /// <summary>Lets the app settle: page bookkeeping, then the UI queue until idle and HTTP calls done (bounded).</summary>
        public void Settle()
        {
            Guard(HeadlessForms.Sync);
            if (!UiQueue.RunUntilIdle(_idleMax))
                Console.WriteLine("(still busy after " + _idleMax.TotalSeconds.ToString(CultureInfo.InvariantCulture) + " s: "
                    + UiQueue.HttpInFlight + " HTTP request(s) in flight)");
        }

        /// <summary>Runs an action on the UI thread; a CommandError prints "error: ...", anything else is the app's
        /// unhandled exception (which would close the app on a phone) and is printed with its stack.</summary>
        public static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                if (ex is CommandError) Console.WriteLine("error: " + ex.Message);
                else UiQueue.UnhandledException?.Invoke(ex);
            }
        }

        // ------------------------------------------------------------------ lifecycle

        /// <summary>The activity leaves the foreground (home key / back on the root page): OnPause, OnStop.</summary>
        public void Background()
        {
            if (_inBackground) throw new CommandError("the app is already in the background (use resume)");
            _activity.PerformPause();
            _activity.PerformStop();
            _inBackground = true;
        }

        /// <summary>The activity comes back: OnRestart, OnStart, OnResume.</summary>
        public void Foreground()
        {
            if (!_inBackground) throw new CommandError("the app is already in the foreground (use pause first)");
            _inBackground = false;
            _activity.PerformStart();
            _activity.PerformResume();
        }
    }
}
