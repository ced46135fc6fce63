// Stands in for Android.Views and Android.Locations of Mono.Android: views with ids, the
// LayoutInflater (reads the app's Resources/layout files beside the app), menus, and the
// location manager with its providers (on while AndroidHost.LocationEnabled).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using CareWorker.Host;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }
        public Context Context { get; }
        public int Id { get; set; }

        public View FindViewById(int id) => Find(v => v.Id == id);

        internal virtual View Find(Predicate<View> match) => match(this) ? this : null;
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();
        public ViewGroup(Context context) : base(context) { }
        public void AddView(View child) => children.Add(child);

        internal override View Find(Predicate<View> match) => base.Find(match) ?? children.Select(c => c.Find(match)).FirstOrDefault(v => v != null);
    }

    public class LayoutInflater : Java.Lang.Object
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        readonly Context context;
        LayoutInflater(Context context) { this.context = context; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root)
        {
            var name = ResourceTable.NameOf("Layout", resource);
            var file = name == null ? null : ResourceTable.FilePath(System.IO.Path.Combine("layout", name + ".xml"));
            if (file == null) throw new Resources.NotFoundException("Layout resource ID #0x" + resource.ToString("x"));
            var view = Build(XDocument.Load(file).Root);
            root?.AddView(view);
            // Returns the inflated view even when root is given, unlike Android, which returns
            // root in that case.
            return view;
        }

        View Build(XElement element)
        {
            var tag = element.Name.LocalName;
            // Only Toolbars keep their class; other tags become a ViewGroup when they have child
            // elements and a plain View otherwise, unlike Android, which builds the named widget.
            View view = tag.EndsWith("Toolbar") ? new Android.Support.V7.Widget.Toolbar(context)
                : element.HasElements ? new ViewGroup(context)
                : new View(context);
            var id = (string)element.Attribute(android + "id");
            if (id != null) view.Id = ResourceTable.IdOf("Id", id.Substring(id.IndexOf('/') + 1));
            if (view is ViewGroup group)
                foreach (var child in element.Elements()) group.AddView(Build(child));
            return view;
        }
    }

    public interface IMenu
    {
        int Size();
        IMenuItem GetItem(int index);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        string Title { get; }
        Drawable Icon { get; }
        IMenuItem SetIcon(Drawable icon);
    }

    class MenuItem : Java.Lang.Object, IMenuItem
    {
        internal MenuItem(int itemId, string title, string iconFile, Xamarin.Forms.ToolbarItem source)
        {
            ItemId = itemId; Title = title; IconFile = iconFile; Source = source;
            Icon = new ColorDrawable(Android.Graphics.Color.Transparent);
        }

        public int ItemId { get; }
        public string Title { get; }
        public Drawable Icon { get; private set; }
        public IMenuItem SetIcon(Drawable icon) { Icon = icon; return this; }

        internal string IconFile { get; }
        internal Xamarin.Forms.ToolbarItem Source { get; }
    }

    class Menu : Java.Lang.Object, IMenu
    {
        internal readonly List<MenuItem> Items = new List<MenuItem>();
        public int Size() => Items.Count;
        public IMenuItem GetItem(int index) => Items[index];
    }
}

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public Location(string provider) { Provider = provider; }
        public string Provider { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public long Time { get; set; }
    }

    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";
        internal LocationManager() { }

        /// <summary>
        /// The provider name is ignored, so gps and network are always enabled or disabled
        /// together.
        /// </summary>
        public bool IsProviderEnabled(string provider) => AndroidHost.LocationEnabled;
    }
}
