// Stands in for Android's main looper (android.os.Looper / Handler on the UI thread): one queue of
// work items and delayed items, run on the one thread that attached to it (the launcher's main thread).
// The launcher pumps it; nothing runs on the "UI thread" unless the launcher pumps.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace CareWorker.Host
{
    public static class UiQueue
    {
        sealed class Delayed
        {
            public long Due;      // Stopwatch ticks
            public long Seq;
            public Action Action;
        }

        static readonly object Gate = new object();
        static readonly Queue<Action> Items = new Queue<Action>();
        static readonly List<Delayed> Timers = new List<Delayed>();
        static readonly AutoResetEvent Signal = new AutoResetEvent(false);
        static readonly Stopwatch Clock = Stopwatch.StartNew();
        static long _seq;
        static int _busy;
        static UiSynchronizationContext _context;

        /// <summary>The UI thread (the thread that called Attach).</summary>
        public static Thread Thread { get; private set; }

        public static bool IsUiThread => Thread == null || System.Threading.Thread.CurrentThread == Thread;

        /// <summary>Called after every work item the pump runs (HeadlessForms hooks its page bookkeeping here).</summary>
        public static event Action AfterItem;

        /// <summary>Receives exceptions that escape a work item (Android would crash the app). Default: print them.</summary>
        public static Action<Exception> UnhandledException = ex =>
            Console.WriteLine("!! unhandled exception on the UI thread: " + ex.GetType().FullName + ": " + ex.Message
                + Environment.NewLine + ex.StackTrace);

        /// <summary>Number of unhandled exceptions seen on the UI thread.</summary>
        public static int UnhandledCount { get; private set; }

        /// <summary>Makes the calling thread the UI thread and installs the UI SynchronizationContext on it.</summary>
        public static void Attach()
        {
            if (Thread == null)
            {
                Thread = System.Threading.Thread.CurrentThread;
                _context = new UiSynchronizationContext();
                HttpTracker.Start();
            }
            if (System.Threading.Thread.CurrentThread == Thread)
                SynchronizationContext.SetSynchronizationContext(_context);
        }

        /// <summary>Queues an action to run on the UI thread (from any thread).</summary>
        public static void Post(Action action)
        {
            if (action == null) return;
            lock (Gate) Items.Enqueue(action);
            Signal.Set();
        }

        /// <summary>Queues an action to run on the UI thread once the delay has passed.</summary>
        public static void PostDelayed(TimeSpan delay, Action action)
        {
            if (action == null) return;
            long due = Clock.ElapsedTicks + (long)(Math.Max(0, delay.TotalSeconds) * Stopwatch.Frequency);
            lock (Gate)
            {
                var d = new Delayed { Due = due, Seq = ++_seq, Action = action };
                int i = Timers.FindIndex(t => t.Due > due);
                if (i < 0) Timers.Add(d); else Timers.Insert(i, d);
            }
            Signal.Set();
        }

        /// <summary>Device.StartTimer: the callback runs on the UI thread every interval while it returns true.</summary>
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            PostDelayed(interval, () =>
            {
                if (callback()) StartTimer(interval, callback);
            });
        }

        /// <summary>Work that keeps the queue from counting as idle (e.g. an HTTP request in flight).</summary>
        public static void BeginBusy() { Interlocked.Increment(ref _busy); }
        public static void EndBusy() { if (Interlocked.Decrement(ref _busy) < 0) Interlocked.Exchange(ref _busy, 0); Signal.Set(); }

        /// <summary>HTTP requests in flight (HttpClient, counted through its diagnostic events).</summary>
        public static int HttpInFlight => HttpTracker.InFlight;

        /// <summary>True while an HTTP request or other registered work is in flight.</summary>
        public static bool IsBusy => HttpTracker.InFlight > 0 || Volatile.Read(ref _busy) > 0;

        /// <summary>Number of queued items ready to run now (including due delayed items).</summary>
        public static int ReadyCount
        {
            get
            {
                lock (Gate)
                {
                    long now = Clock.ElapsedTicks;
                    int n = Items.Count;
                    foreach (var t in Timers) { if (t.Due <= now) n++; else break; }
                    return n;
                }
            }
        }

        /// <summary>Time until the next delayed item is due, or null when none is waiting.</summary>
        public static TimeSpan? NextTimer
        {
            get
            {
                lock (Gate)
                {
                    if (Timers.Count == 0) return null;
                    long ticks = Math.Max(0, Timers[0].Due - Clock.ElapsedTicks);
                    return TimeSpan.FromSeconds((double)ticks / Stopwatch.Frequency);
                }
            }
        }

        /// <summary>Runs what is ready now: the queued items (in order) and the delayed items that are due. Returns how many ran.
        /// Items posted while running are run too, up to a bound.</summary>
        public static int RunPending()
        {
            EnsureUiThread();
            int ran = 0;
            while (ran < 10000)
            {
                Action next = null;
                lock (Gate)
                {
                    if (Items.Count > 0) next = Items.Dequeue();
                    else if (Timers.Count > 0 && Timers[0].Due <= Clock.ElapsedTicks)
                    {
                        next = Timers[0].Action;
                        Timers.RemoveAt(0);
                    }
                }
                if (next == null) break;
                Run(next);
                ran++;
            }
            return ran;
        }

        /// <summary>Blocks the UI thread until an item is posted, a delayed item falls due, or max has passed.</summary>
        public static void WaitForWork(TimeSpan max)
        {
            var next = NextTimer;
            if (ReadyCount > 0) return;
            var wait = max;
            if (next.HasValue && next.Value < wait) wait = next.Value;
            if (wait < TimeSpan.Zero) wait = TimeSpan.Zero;
            Signal.WaitOne(wait);
        }

        /// <summary>Pumps until the queue is idle: nothing ready to run, no HTTP request (or other busy work) in flight,
        /// and nothing posted for <paramref name="quiet"/> (default 150 ms). Delayed items that are not yet due
        /// (Task.Delay, Device.StartTimer) do not count. Returns false when max passed first.</summary>
        public static bool RunUntilIdle(TimeSpan max, TimeSpan? quiet = null)
        {
            EnsureUiThread();
            var q = quiet ?? TimeSpan.FromMilliseconds(150);
            var sw = Stopwatch.StartNew();
            var lastWork = TimeSpan.Zero;
            while (true)
            {
                if (RunPending() > 0) { lastWork = sw.Elapsed; continue; }
                if (IsBusy) lastWork = sw.Elapsed;
                var quietFor = sw.Elapsed - lastWork;
                if (!IsBusy && quietFor >= q) return true;
                if (sw.Elapsed >= max) return false;
                var w = IsBusy ? TimeSpan.FromMilliseconds(20) : q - quietFor;
                if (w > max - sw.Elapsed) w = max - sw.Elapsed;
                WaitForWork(w);
            }
        }

        /// <summary>Pumps for the given time (really waiting), running items and timers as they fall due.</summary>
        public static void RunFor(TimeSpan duration)
        {
            EnsureUiThread();
            var sw = Stopwatch.StartNew();
            while (true)
            {
                RunPending();
                var left = duration - sw.Elapsed;
                if (left <= TimeSpan.Zero) break;
                WaitForWork(left);
            }
            RunPending();
        }

        /// <summary>Runs on the UI thread and waits for the result (for tests and other threads).</summary>
        public static T Invoke<T>(Func<T> func)
        {
            if (IsUiThread) return func();
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() => { try { result = func(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null) throw new AggregateException(error);
            return result;
        }

        static void Run(Action action)
        {
            var previous = SynchronizationContext.Current;
            if (_context != null && previous != _context) SynchronizationContext.SetSynchronizationContext(_context);
            try
            {
                action();
            }
            catch (Exception ex)
            {
                UnhandledCount++;
                UnhandledException?.Invoke(ex);
            }
            try
            {
                AfterItem?.Invoke();
            }
            catch (Exception ex)
            {
                UnhandledCount++;
                UnhandledException?.Invoke(ex);
            }
        }

        static void EnsureUiThread()
        {
            if (Thread == null) Attach();
            if (System.Threading.Thread.CurrentThread != Thread)
                throw new InvalidOperationException("The UI queue is pumped only on the UI thread.");
        }
    }

    /// <summary>The UI thread's SynchronizationContext: Post queues on the UI queue, so awaited continuations come back to it.</summary>
    public sealed class UiSynchronizationContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state)
        {
            UiQueue.Post(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (UiQueue.IsUiThread) { d(state); return; }
            UiQueue.Invoke<object>(() => { d(state); return null; });
        }

        public override SynchronizationContext CreateCopy() => this;
    }

    /// <summary>Counts HttpClient requests in flight through the "HttpHandlerDiagnosticListener" events.</summary>
    static class HttpTracker
    {
        static int _inFlight;
        static bool _started;
        public static int InFlight => Math.Max(0, Volatile.Read(ref _inFlight));

        public static void Start()
        {
            if (_started) return;
            _started = true;
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(new Observer<KeyValuePair<string, object>>(OnEvent), (name, a, b) => true);
            }));
        }

        static void OnEvent(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.Request") Interlocked.Increment(ref _inFlight);
            else if (e.Key == "System.Net.Http.Response")
            {
                // The answer's body is still read, and the caller's continuation posted, after this event:
                // the queue counts as busy a little longer so a command doesn't return in between.
                UiQueue.BeginBusy();
                System.Threading.Tasks.Task.Delay(500).ContinueWith(_ => UiQueue.EndBusy());
                if (Interlocked.Decrement(ref _inFlight) < 0) Interlocked.Exchange(ref _inFlight, 0);
                UiQueue.Post(() => { }); // wake the pump
            }
        }

        sealed class Observer<T> : IObserver<T>
        {
            readonly Action<T> _next;
            public Observer(Action<T> next) { _next = next; }
            public void OnCompleted() { }
            public void OnError(Exception error) { }
            public void OnNext(T value) { _next(value); }
        }
    }
}
