// Stands in for the Android support libraries (Xamarin.Android.Support.*): ActivityCompat,
// FragmentActivity with fragments (a fragment's permission results reach it through the
// activity), ContextCompat, LocalBroadcastManager, AppCompatActivity and the v7 Toolbar, whose
// menu holds the current Forms page's toolbar items the way the Forms renderer fills it.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using CareWorker.Host;

namespace Android.Support.V4.App
{
    public class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);
    }

    public class Fragment : Java.Lang.Object
    {
        public FragmentActivity Activity { get; internal set; }
        public string Tag { get; internal set; }

        public void RequestPermissions(string[] permissions, int requestCode)
        {
            if (Activity == null) throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to Activity");
            Activity.RequestPermissionsFromFragment(this, permissions, requestCode);
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults) { }
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly FragmentActivity Activity;
        internal readonly List<Fragment> Fragments = new List<Fragment>();
        internal FragmentManager(FragmentActivity activity) { Activity = activity; }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager manager;
        readonly List<Action> actions = new List<Action>();
        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

        public FragmentTransaction Add(Fragment fragment, string tag)
        {
            actions.Add(() => { fragment.Activity = manager.Activity; fragment.Tag = tag; manager.Fragments.Add(fragment); });
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            actions.Add(() => { manager.Fragments.Remove(fragment); fragment.Activity = null; });
            return this;
        }

        public void CommitNow() { foreach (var a in actions) a(); actions.Clear(); }
    }

    public class FragmentActivity : Activity
    {
        FragmentManager fragments;
        public FragmentManager SupportFragmentManager => fragments ?? (fragments = new FragmentManager(this));

        // As in the support library: the fragment's index rides in the upper 16 bits of the request code.
        internal void RequestPermissionsFromFragment(Fragment fragment, string[] permissions, int requestCode)
        {
            if ((requestCode & ~0xffff) != 0) throw new ArgumentException("Can only use lower 16 bits for requestCode");
            // The upper 16 bits carry the fragment's position in this manager's list plus one. The
            // support library instead records the requesting fragment in its own table of pending
            // requests. So here, a fragment added or removed before the result arrives changes
            // which fragment gets it.
            RequestPermissions(permissions, ((SupportFragmentManager.Fragments.IndexOf(fragment) + 1) << 16) + requestCode);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults)
        {
            var index = (requestCode >> 16) & 0xffff;
            // A result whose index is zero or past the end of the list is dropped, and nothing is
            // passed on to the activity itself.
            if (index != 0 && index <= SupportFragmentManager.Fragments.Count)
                SupportFragmentManager.Fragments[index - 1].OnRequestPermissionsResult(requestCode & 0xffff, permissions, grantResults);
        }
    }
}

namespace Android.Support.V4.Content
{
    public class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
    }

    public class LocalBroadcastManager : Java.Lang.Object
    {
        static LocalBroadcastManager instance;

        public static LocalBroadcastManager GetInstance(Context context) => instance ?? (instance = new LocalBroadcastManager());

        // No local broadcast is sent on this device, so a receiver is only taken.
        public void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) { }
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        internal Android.Support.V7.Widget.Toolbar SupportToolbar { get; private set; }
        /// <summary>
        /// This only stores the toolbar so its menu can be read. Unlike AppCompatActivity, it sets
        /// no title, navigation button or options menu on it.
        /// </summary>
        public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar) => SupportToolbar = toolbar;
    }
}

namespace Android.Support.V7.Widget
{
    using Xamarin.Forms;

    public class Toolbar : ViewGroup
    {
        readonly Android.Views.Menu menu = new Android.Views.Menu();
        public Toolbar(Context context) : base(context) { }

        /// <summary>The current page's toolbar items, rebuilt (fresh icons) when the page or its items change.</summary>
        public IMenu Menu { get { Sync(); return menu; } }

        internal Android.Views.MenuItem MenuItemFor(ToolbarItem item) { Sync(); return menu.Items.FirstOrDefault(i => i.Source == item); }

        void Sync()
        {
            var items = CurrentToolbarItems();
            if (items.SequenceEqual(menu.Items.Select(i => i.Source))) return;
            menu.Items.Clear();
            for (int i = 0; i < items.Count; i++)
                menu.Items.Add(new Android.Views.MenuItem(i, items[i].Text, (items[i].IconImageSource as FileImageSource)?.File, items[i]));
        }

        static List<ToolbarItem> CurrentToolbarItems()
        {
            var pages = new List<Page>();
            var page = Xamarin.Forms.Application.Current?.MainPage;
            var modal = page?.Navigation.ModalStack.LastOrDefault();
            if (modal != null) page = modal;
            while (page != null)
            {
                pages.Add(page);
                page = page is NavigationPage nav ? nav.CurrentPage
                    : page is TabbedPage tabs ? tabs.CurrentPage
                    : page is CarouselPage carousel ? carousel.CurrentPage
                    : page is FlyoutPage flyout ? flyout.Detail
                    : null;
            }
            return pages.SelectMany(p => p.ToolbarItems).OrderBy(i => i.Priority).ToList();
        }
    }
}
