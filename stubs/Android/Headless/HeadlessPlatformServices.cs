// Stands in for Xamarin.Forms.Platform.Android's AndroidPlatformServices, AndroidTicker, AndroidDeviceInfo and
// ResourcesProvider: the Forms platform services on the headless UI queue, with no renderer behind them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CareWorker.Host
{
    public sealed class HeadlessPlatformServices : IPlatformServices, IPlatformInvalidate
    {
        static bool _preloaded;

        /// <summary>
        /// Before any thread has attached to UiQueue, IsUiThread is true on every thread, so this
        /// reports false everywhere; Android compares the current looper with the main looper
        /// instead.
        /// </summary>
        public bool IsInvokeRequired => !UiQueue.IsUiThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Fixed to Light here; the Android platform reads the night-mode bits of the current
        /// configuration, so a dark system theme is never seen in this stub.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => UiQueue.Post(action);

        public Ticker CreateTicker() => new HeadlessTicker();

        /// <summary>All loaded assemblies, after loading every assembly of the app folder that the entry assembly references (directly or not).</summary>
        public Assembly[] GetAssemblies()
        {
            if (!_preloaded)
            {
                _preloaded = true;
                PreloadReferences();
            }
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        static void PreloadReferences()
        {
            string dir = AppContext.BaseDirectory;
            var seen = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            var todo = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            while (todo.Count > 0)
            {
                Assembly a = todo.Dequeue();
                AssemblyName[] refs;
                try { refs = a.GetReferencedAssemblies(); } catch { continue; }
                foreach (var r in refs)
                {
                    if (!seen.Add(r.Name)) continue;
                    if (!File.Exists(Path.Combine(dir, r.Name + ".dll"))) continue;
                    try { todo.Enqueue(Assembly.Load(r)); } catch { }
                }
            }
        }

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                // A null input hashes as the empty string here, where the Android platform passes
                // it straight to Encoding.GetBytes, which throws ArgumentNullException.
                var bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(input ?? ""));
                var sb = new StringBuilder();
                foreach (var b in bytes) sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        // The sizes Xamarin.Forms.Platform.Android uses when the theme gives none.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Default:
                    if (typeof(Button).IsAssignableFrom(targetElementType)) return 14;
                    if (typeof(Label).IsAssignableFrom(targetElementType)) return 12;
                    if (typeof(Editor).IsAssignableFrom(targetElementType) || typeof(Entry).IsAssignableFrom(targetElementType)
                        || typeof(SearchBar).IsAssignableFrom(targetElementType)) return 18;
                    return 14;
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 14;
                case NamedSize.Large: return 18;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 14;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: throw new ArgumentOutOfRangeException(nameof(size));
            }
        }

        public Color GetNamedColor(string name)
        {
            switch (name)
            {
                case "black": return Color.Black;
                case "white": return Color.White;
                case "transparent": return Color.Transparent;
                default: return Color.Default;
            }
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            {
                var response = await client.GetAsync(uri, cancellationToken).ConfigureAwait(false);
                if (!response.IsSuccessStatusCode) return null;
                var ms = new MemoryStream(await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
                return ms;
            }
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new HeadlessStorage();

        /// <summary>What Android's ACTION_VIEW intent opens, printed as a host event line.</summary>
        public void OpenUriAction(Uri uri)
        {
            string s = uri.ToString();
            string scheme = uri.Scheme.ToLowerInvariant();
            if (scheme == "http" || scheme == "https") Console.WriteLine(">> browser: " + s);
            else if (scheme == "tel") Console.WriteLine(">> dial: " + Uri.UnescapeDataString(s.Substring(4)));
            else if (scheme == "geo" || scheme == "bingmaps" || scheme == "google.navigation") Console.WriteLine(">> map: " + s);
            else Console.WriteLine(">> intent: android.intent.action.VIEW " + s);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback) => UiQueue.StartTimer(interval, callback);

        public void QuitApplication()
        {
            Console.WriteLine(">> intent: quit application");
        }

        /// <summary>No native view measures here: every view asks for a plain size.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Android measures the renderer's native view; here a view with no positive
            // WidthRequest or HeightRequest gets 100 wide and 20 high, so WidthRequest -1 with
            // HeightRequest 40 gives 100 x 40, whatever the constraints.
            double w = view.WidthRequest > 0 ? view.WidthRequest : 100;
            double h = view.HeightRequest > 0 ? view.HeightRequest : 20;
            return new SizeRequest(new Size(w, h));
        }

        public void Invalidate(VisualElement visualElement) { }
    }

    /// <summary>Animations: the system's animator is off (as with Android's "remove animations" setting), so every
    /// Forms animation jumps to its end at once; kinetic animations tick on the UI queue.</summary>
    public sealed class HeadlessTicker : Ticker
    {
        bool _running;

        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
            if (_running) return;
            _running = true;
            UiQueue.StartTimer(TimeSpan.FromMilliseconds(16), () =>
            {
                if (!_running) return false;
                SendSignals();
                return _running;
            });
        }

        protected override void DisableTimer()
        {
            _running = false;
        }
    }

    /// <summary>A phone screen of 360 x 640 dp at 3x.</summary>
    public sealed class HeadlessDeviceInfo : DeviceInfo
    {
        public HeadlessDeviceInfo() { CurrentOrientation = DeviceOrientation.Portrait; }
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    /// <summary>The system styles (Device.Styles keys) as plain Label styles.</summary>
    public sealed class HeadlessResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var d = new ResourceDictionary();
            d[Device.Styles.BodyStyleKey] = new Style(typeof(Label));
            d[Device.Styles.TitleStyleKey] = Sized(24);
            d[Device.Styles.SubtitleStyleKey] = Sized(16);
            d[Device.Styles.CaptionStyleKey] = Sized(12);
            d[Device.Styles.ListItemTextStyleKey] = Sized(16);
            d[Device.Styles.ListItemDetailTextStyleKey] = Sized(14);
            return d;
        }

        static Style Sized(double size)
        {
            var s = new Style(typeof(Label));
            s.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = size });
            return s;
        }
    }

    /// <summary>Finds the objects a binding expression closes over (as the Android platform's expression search does).</summary>
    sealed class HeadlessExpressionSearch : ExpressionVisitor, IExpressionSearch
    {
        List<object> _results;
        Type _targetType;

        public List<T> FindObjects<T>(Expression expression) where T : class
        {
            _results = new List<object>();
            _targetType = typeof(T);
            Visit(expression);
            return _results.Select(o => o as T).ToList();
        }

        protected override Expression VisitMember(MemberExpression node)
        {
            if (node.Expression is ConstantExpression c && node.Member is FieldInfo f)
            {
                object value = f.GetValue(c.Value);
                if (_targetType.IsInstanceOfType(value)) _results.Add(value);
            }
            return base.VisitMember(node);
        }
    }

    /// <summary>The app's isolated storage (image cache etc.): a folder "isolated" in the app's data folder.</summary>
    sealed class HeadlessStorage : IIsolatedStorageFile
    {
        static string Root
        {
            get
            {
                string data = Environment.GetEnvironmentVariable("CAREWORKER_DATA");
                if (string.IsNullOrEmpty(data))
                    data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CareWorker");
                string root = Path.Combine(data, "isolated");
                Directory.CreateDirectory(root);
                return root;
            }
        }

        static string Full(string path) => Path.Combine(Root, (path ?? "").TrimStart('/', '\\'));

        public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
            => Task.FromResult<Stream>(new FileStream(Full(path), mode, access));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }
}
