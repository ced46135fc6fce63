// Stands in for the Xamarin.Forms Android platform (Forms.Init's platform setup, FormsAppCompatActivity's
// application handling and AppCompat.Platform's page stack) with no renderer: pages are "shown" by being
// platform-enabled and sent Appearing/Disappearing as Android's renderers would, alerts / action sheets /
// prompts are kept open until the launcher answers them, and modal pages live in a platform modal stack.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CareWorker.Host
{
    public static class HeadlessForms
    {
        enum State { Uninitialized, Create, Start, Resume, Pause, Stop, Restart, Destroy }

        static readonly object Subscriber = new object();
        static readonly HeadlessNavigation Platform = new HeadlessNavigation();
        static readonly List<HeadlessDialog> OpenDialogs = new List<HeadlessDialog>();
        static List<Page> _appeared = new List<Page>();
        static bool _initialized, _syncing, _needSync;
        static State _current = State.Uninitialized, _previous = State.Uninitialized;
        static VisualElement _focused;

        /// <summary>The application given to LoadApplication.</summary>
        public static Application Application { get; private set; }

        /// <summary>Sets up the Forms platform: Device.PlatformServices (UI queue, timers, named sizes, assemblies), Device.Info,
        /// the ISystemResourcesProvider and the UI SynchronizationContext on the calling thread (the UI thread).
        /// Safe to call more than once (Forms.Init runs on every activity creation).</summary>
        public static void Init()
        {
            UiQueue.Attach();
            var services = new HeadlessPlatformServices();
            Device.PlatformServices = services;
            Device.PlatformInvalidator = services;
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            if (Device.Flags == null) Device.SetFlags(new List<string>());
            Ticker.SetDefault(null);
            if (ExpressionSearch.Default == null) ExpressionSearch.Default = new HeadlessExpressionSearch();
            if (_initialized) return;
            _initialized = true;
            DependencyService.Register<ISystemResourcesProvider, HeadlessResourcesProvider>();
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName,
                (page, args) => AddDialog(new HeadlessDialog(page, args)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName,
                (page, args) => AddDialog(new HeadlessDialog(page, args)));
            MessagingCenter.Subscribe<Page, PromptArguments>(Subscriber, Page.PromptSignalName,
                (page, args) => AddDialog(new HeadlessDialog(page, args)));
            UiQueue.AfterItem += Sync;
        }

        /// <summary>FormsAppCompatActivity.LoadApplication: makes the application current and shows its MainPage.</summary>
        public static void LoadApplication(Application app)
        {
            if (app == null) throw new ArgumentNullException(nameof(app));
            if (!_initialized) Init();
            if (Application != null)
            {
                Application.PropertyChanged -= OnApplicationPropertyChanged;
                Application.DescendantAdded -= OnDescendantAdded;
                Application.PropertyChanging -= OnApplicationPropertyChanging;
            }
            Application = app;
            Application.SetCurrentApplication(app);
            app.PropertyChanging += OnApplicationPropertyChanging;
            app.PropertyChanged += OnApplicationPropertyChanged;
            app.DescendantAdded += OnDescendantAdded;
            Platform.Clear();
            app.NavigationProxy.Inner = Platform;
            WatchTree(app.MainPage);
            RequestSync();
        }

        // A page set as MainPage comes with its tree already built: no DescendantAdded is raised for it.
        static void WatchTree(Element element)
        {
            if (element == null) return;
            OnDescendantAdded(null, new ElementEventArgs(element));
            foreach (var child in ((IElementController)element).LogicalChildren) WatchTree(child);
        }

        // ScrollView.ScrollToAsync completes when the renderer reports the scroll done: it is done at once here.
        // VisualElement.Focus()/Unfocus() ask the renderer through FocusChangeRequested: the focus moves here.
        static void OnDescendantAdded(object sender, ElementEventArgs e)
        {
            if (e.Element is VisualElement ve)
            {
                ve.FocusChangeRequested -= OnFocusChangeRequested;
                ve.FocusChangeRequested += OnFocusChangeRequested;
            }
            if (!(e.Element is ScrollView scroll)) return;
            scroll.ScrollToRequested -= OnScrollToRequested;
            scroll.ScrollToRequested += OnScrollToRequested;
        }

        static void OnScrollToRequested(object sender, ScrollToRequestedEventArgs e)
        {
            var scroll = (ScrollView)sender;
            if (e.Mode == ScrollToMode.Position) scroll.SetScrolledPosition(e.ScrollX, e.ScrollY);
            scroll.SendScrollFinished();
        }

        static void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e)
        {
            if (e.Focus) SetFocus((VisualElement)sender);
            else if (_focused == sender) SetFocus(null);
            e.Result = true;
        }

        static void OnApplicationPropertyChanging(object sender, Xamarin.Forms.PropertyChangingEventArgs e)
        {
        }

        static void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "MainPage")
            {
                // A new root page: the platform starts a new page stack (modal pages go away).
                Platform.Clear();
                Application.NavigationProxy.Inner = Platform;
                WatchTree(Application.MainPage);
                RequestSync();
            }
        }

        // ---------------------------------------------------------------- activity lifecycle
        // The FormsAppCompatActivity state machine: Create->Start sends Application.OnStart, Restart->Start OnResume,
        // Pause->Stop OnSleep. Pages appear only while the activity is resumed.

        public static void OnActivityCreate() => SetState(State.Create);
        public static void OnActivityStart() => SetState(State.Start);
        public static void OnActivityRestart() => SetState(State.Restart);
        public static void OnActivityResume() { SetState(State.Resume); RequestSync(); }
        public static void OnActivityPause() => SetState(State.Pause);
        public static void OnActivityStop() => SetState(State.Stop);
        public static void OnActivityDestroy() => SetState(State.Destroy);

        static void SetState(State s)
        {
            if (_current == s) return;
            _previous = _current;
            _current = s;
            var app = Application;
            if (app == null) return;
            if (_previous == State.Create && _current == State.Start) app.SendStart();
            else if (_previous == State.Restart && _current == State.Start) app.SendResume();
            else if (_previous == State.Pause && _current == State.Stop) app.SendSleep();
        }

        // ---------------------------------------------------------------- pages

        /// <summary>The platform's modal stack (pages pushed with PushModalAsync), bottom first.</summary>
        public static IReadOnlyList<Page> ModalStack => Platform.ModalStack;

        /// <summary>The page on top of the window: the top modal page, else Application.MainPage.</summary>
        public static Page TopPage
        {
            get
            {
                var modals = Platform.ModalStack;
                if (modals.Count > 0) return modals[modals.Count - 1];
                return Application?.MainPage;
            }
        }

        /// <summary>The shown pages from the top page down through the containers' current pages
        /// (NavigationPage, TabbedPage, CarouselPage, FlyoutPage detail and, when presented, flyout).</summary>
        public static IReadOnlyList<Page> VisibleChain
        {
            get
            {
                var chain = new List<Page>();
                AddChain(chain, TopPage);
                return chain;
            }
        }

        static void AddChain(List<Page> chain, Page page)
        {
            if (page == null || chain.Contains(page) || chain.Count > 50) return;
            chain.Add(page);
            if (page is FlyoutPage flyout)
            {
                if (flyout.IsPresented) AddChain(chain, flyout.Flyout);
                AddChain(chain, flyout.Detail);
            }
            else if (page is IPageContainer<Page> container)
            {
                AddChain(chain, container.CurrentPage);
            }
        }

        /// <summary>Asks for a Sync on the UI queue.</summary>
        public static void RequestSync()
        {
            _needSync = true;
            UiQueue.Post(() => { });
        }

        /// <summary>Brings the pages in step with the navigation state, as the renderers would: every page in the
        /// window's tree becomes platform-enabled (so its pending alerts are delivered), pages that left the
        /// shown chain get Disappearing and new ones Appearing. Runs after every UI work item.</summary>
        public static void Sync()
        {
            if (_syncing || Application == null) return;
            if (_current == State.Pause || _current == State.Stop || _current == State.Destroy || _current == State.Restart) return;
            _syncing = true;
            try
            {
                for (int round = 0; round < 20; round++)
                {
                    _needSync = false;
                    EnableTree(Application.MainPage, 0);
                    foreach (var m in Platform.ModalStack.ToList()) EnableTree(m, 0);
                    var chain = VisibleChain.ToList();
                    var gone = _appeared.Where(p => !chain.Contains(p)).Reverse().ToList();
                    var added = chain.Where(p => !_appeared.Contains(p)).ToList();
                    _appeared = chain;
                    if (gone.Count == 0 && added.Count == 0 && !_needSync) break;
                    foreach (var p in gone) p.SendDisappearing();
                    foreach (var p in added) p.SendAppearing();
                    if (!_needSync && SameChain(chain)) break;
                }
            }
            finally
            {
                _syncing = false;
            }
        }

        static bool SameChain(List<Page> chain)
        {
            var now = VisibleChain;
            if (now.Count != chain.Count) return false;
            for (int i = 0; i < now.Count; i++) if (now[i] != chain[i]) return false;
            return true;
        }

        static void EnableTree(Element element, int depth)
        {
            if (element == null || depth > 30) return;
            if (element is Page page)
            {
                if (!page.IsPlatformEnabled) page.IsPlatformEnabled = true;
                foreach (var child in ((IElementController)page).LogicalChildren)
                    if (child is Page) EnableTree(child, depth + 1);
                if (page is FlyoutPage fp) { EnableTree(fp.Flyout, depth + 1); EnableTree(fp.Detail, depth + 1); }
            }
        }

        // ---------------------------------------------------------------- back button

        /// <summary>Android's back key: closes the open dialog if there is one, else offers the key to the top page
        /// (Page.SendBackButtonPressed: NavigationPage pops, modal pages pop, the app's OnBackButtonPressed may keep it).
        /// Returns false when nothing handled it (the activity then goes to the background).</summary>
        public static bool SendBackButtonPressed()
        {
            var dialog = TopDialog;
            if (dialog != null)
            {
                dialog.Cancel();
                return true;
            }
            var top = TopPage;
            return top != null && top.SendBackButtonPressed();
        }

        // ---------------------------------------------------------------- dialogs

        /// <summary>Alerts, action sheets and prompts that are open, oldest first (the last one is on top).</summary>
        public static IReadOnlyList<HeadlessDialog> Dialogs { get { lock (OpenDialogs) return OpenDialogs.ToList(); } }

        /// <summary>The dialog on top, or null.</summary>
        public static HeadlessDialog TopDialog { get { lock (OpenDialogs) return OpenDialogs.Count == 0 ? null : OpenDialogs[OpenDialogs.Count - 1]; } }

        static void AddDialog(HeadlessDialog dialog)
        {
            lock (OpenDialogs) OpenDialogs.Add(dialog);
        }

        internal static void RemoveDialog(HeadlessDialog dialog)
        {
            lock (OpenDialogs) OpenDialogs.Remove(dialog);
        }

        // ---------------------------------------------------------------- focus

        /// <summary>The element that has the (soft keyboard) focus, as the launcher's typing or the app's Focus() set it.</summary>
        public static VisualElement Focused => _focused;

        /// <summary>Moves the focus to an element (null clears it), raising Unfocused/Focused as Android's focus change does.</summary>
        public static void SetFocus(VisualElement element)
        {
            if (_focused == element) return;
            var old = _focused;
            _focused = element;
            if (old != null) ((IVisualElementController)old).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            if (element != null) ((IVisualElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
        }
    }

    /// <summary>An open alert (DisplayAlert), action sheet (DisplayActionSheet) or prompt (DisplayPromptAsync).</summary>
    public sealed class HeadlessDialog
    {
        readonly AlertArguments _alert;
        readonly ActionSheetArguments _sheet;
        readonly PromptArguments _prompt;

        /// <summary>"alert", "action sheet" or "prompt".</summary>
        public string Kind { get; }
        public Page Page { get; }
        public string Title { get; }
        public string Message { get; }
        /// <summary>The buttons in the order Android shows them (action sheet items, destruction, cancel; alert cancel, accept).</summary>
        public IReadOnlyList<string> Buttons { get; }
        /// <summary>For a prompt: placeholder, initial value and max length.</summary>
        public string Placeholder { get; }
        public string InitialValue { get; }
        public bool IsOpen { get; private set; } = true;

        internal HeadlessDialog(Page page, AlertArguments args)
        {
            Kind = "alert"; Page = page; _alert = args; Title = args.Title; Message = args.Message;
            var b = new List<string>();
            if (!string.IsNullOrEmpty(args.Cancel)) b.Add(args.Cancel);
            if (!string.IsNullOrEmpty(args.Accept)) b.Add(args.Accept);
            Buttons = b;
        }

        internal HeadlessDialog(Page page, ActionSheetArguments args)
        {
            Kind = "action sheet"; Page = page; _sheet = args; Title = args.Title;
            var b = new List<string>();
            if (args.Buttons != null) b.AddRange(args.Buttons.Where(x => x != null));
            if (!string.IsNullOrEmpty(args.Destruction)) b.Add(args.Destruction);
            if (!string.IsNullOrEmpty(args.Cancel)) b.Add(args.Cancel);
            Buttons = b;
        }

        internal HeadlessDialog(Page page, PromptArguments args)
        {
            Kind = "prompt"; Page = page; _prompt = args; Title = args.Title; Message = args.Message;
            Placeholder = args.Placeholder; InitialValue = args.InitialValue;
            var b = new List<string>();
            if (!string.IsNullOrEmpty(args.Cancel)) b.Add(args.Cancel);
            if (!string.IsNullOrEmpty(args.Accept)) b.Add(args.Accept);
            Buttons = b;
        }

        /// <summary>Finds the button a text names (exact, case-insensitive, or its 1-based number); null if none.</summary>
        public string FindButton(string text)
        {
            if (text == null) return null;
            text = text.Trim();
            foreach (var b in Buttons) if (b == text) return b;
            foreach (var b in Buttons) if (string.Equals(b, text, StringComparison.OrdinalIgnoreCase)) return b;
            if (int.TryParse(text, out int n) && n >= 1 && n <= Buttons.Count) return Buttons[n - 1];
            return null;
        }

        /// <summary>Presses a button (for a prompt, the accept button submits <paramref name="text"/>, or the
        /// initial value when text is null). Returns false when the dialog has no such button.</summary>
        public bool Press(string button, string text = null)
        {
            string b = FindButton(button);
            if (b == null || !IsOpen) return false;
            Close();
            if (_alert != null) _alert.SetResult(b == _alert.Accept);
            else if (_sheet != null) _sheet.SetResult(b);
            else if (_prompt != null)
            {
                if (b == _prompt.Accept && b != _prompt.Cancel)
                {
                    string value = text ?? _prompt.InitialValue ?? "";
                    if (_prompt.MaxLength > 0 && value.Length > _prompt.MaxLength) value = value.Substring(0, _prompt.MaxLength);
                    _prompt.SetResult(value);
                }
                else _prompt.SetResult(null);
            }
            return true;
        }

        /// <summary>Dismisses the dialog as the back key does (alert: false, action sheet: the cancel text or null, prompt: null).</summary>
        public void Cancel()
        {
            if (!IsOpen) return;
            Close();
            if (_alert != null) _alert.SetResult(false);
            else if (_sheet != null) _sheet.SetResult(_sheet.Cancel);
            else if (_prompt != null) _prompt.SetResult(null);
        }

        void Close()
        {
            IsOpen = false;
            HeadlessForms.RemoveDialog(this);
        }
    }

    /// <summary>The platform-level INavigation (AppCompat.Platform): a modal stack; pushing without a NavigationPage
    /// throws as on Android.</summary>
    sealed class HeadlessNavigation : INavigation
    {
        readonly List<Page> _modals = new List<Page>();

        public IReadOnlyList<Page> ModalStack => _modals.ToList();
        public IReadOnlyList<Page> NavigationStack => new List<Page>();

        public void Clear() => _modals.Clear();

        public void InsertPageBefore(Page page, Page before) =>
            throw new InvalidOperationException("InsertPageBefore is not supported globally on Android, please use a NavigationPage.");
        public Task<Page> PopAsync() => PopAsync(true);
        public Task<Page> PopAsync(bool animated) =>
            throw new InvalidOperationException("PopAsync is not supported globally on Android, please use a NavigationPage.");
        public Task PopToRootAsync() => PopToRootAsync(true);
        public Task PopToRootAsync(bool animated) =>
            throw new InvalidOperationException("PopToRootAsync is not supported globally on Android, please use a NavigationPage.");
        public Task PushAsync(Page page) => PushAsync(page, true);
        public Task PushAsync(Page page, bool animated) =>
            throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
        public void RemovePage(Page page) =>
            throw new InvalidOperationException("RemovePage is not supported globally on Android, please use a NavigationPage.");

        public Task<Page> PopModalAsync() => PopModalAsync(true);
        public Task<Page> PopModalAsync(bool animated)
        {
            if (_modals.Count == 0) throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
            var modal = _modals[_modals.Count - 1];
            _modals.RemoveAt(_modals.Count - 1);
            HeadlessForms.Sync();
            return Task.FromResult(modal);
        }

        public Task PushModalAsync(Page modal) => PushModalAsync(modal, true);
        public Task PushModalAsync(Page modal, bool animated)
        {
            _modals.Add(modal);
            HeadlessForms.Sync();
            return Task.CompletedTask;
        }
    }
}
