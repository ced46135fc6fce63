// Stands in for the phone's display: reads the shown Forms pages (through the headless platform) and lists
// what a person would see, numbered, so that commands can name an element by number, x:Name or text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using CareWorker.Host;
using Xamarin.Forms;

namespace CareWorker.Launcher
{
    /// <summary>One numbered thing on the screen.</summary>
    sealed class ScreenItem
    {
        public int Number;
        public string Kind;          // type name, or "toolbar", "tab", "row", "item", "appointment"
        public string Name;          // x:Name, if any
        public string Text = "";     // what a text reference matches
        public string Display;       // the printed line (without number)
        public int Depth;
        public object Target;        // Element, ToolbarItem, tab Page, Cell, data item
        public ListView List; public int Group; public int Index;   // list rows
        public ItemsView Items; public object DataItem;             // CollectionView / CarouselView items
        public object Owner;                                        // library view owning an "appointment"
    }

    sealed class Screen
    {
        public readonly List<ScreenItem> Items = new List<ScreenItem>();
        public readonly List<string> Header = new List<string>();
        public readonly List<string> Footer = new List<string>();

        readonly Dictionary<object, string> _names = new Dictionary<object, string>(ReferenceEqualityComparer.Instance);
        readonly HashSet<object> _scanned = new HashSet<object>(ReferenceEqualityComparer.Instance);
        // Realized CollectionView item views, kept so their state lasts between screens.
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<ItemsView, Dictionary<object, View>> ItemViews =
            new System.Runtime.CompilerServices.ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        // Row roots (Cell or item view) -> the screen item of the row.
        public readonly Dictionary<object, ScreenItem> RowOf = new Dictionary<object, ScreenItem>(ReferenceEqualityComparer.Instance);

        ScreenItem _row;             // the row being walked (labels go into its summary)
        List<string> _rowTexts;

        public static Screen Capture()
        {
            var s = new Screen();
            s.Build();
            return s;
        }

        void Build()
        {
            var app = HeadlessForms.Application;
            if (app == null) { Header.Add("=== (no application loaded) ==="); return; }
            var chain = HeadlessForms.VisibleChain;
            if (chain.Count == 0) { Header.Add("=== (no page) ==="); return; }
            var leaf = chain[chain.Count - 1];
            bool modal = HeadlessForms.ModalStack.Count > 0;
            string names = string.Join(" > ", chain.Where(p => !(p is NavigationPage)).Select(p => p.GetType().Name));
            Header.Add("=== " + (names.Length > 0 ? names : leaf.GetType().Name) + (modal ? " (modal)" : "") + (leaf.IsBusy ? " (busy)" : "") + " ===");

            // navigation bar, tabs, toolbar
            NavigationPage nav = null;
            var toolbarPages = new List<Page>();
            foreach (var p in chain)
            {
                if (p is NavigationPage np) { nav = np; toolbarPages.Clear(); }
                toolbarPages.Add(p);
            }
            string title = leaf.Title;
            if (nav != null)
            {
                var cur = nav.CurrentPage;
                bool bar = cur != null && NavigationPage.GetHasNavigationBar(cur);
                bool back = bar && nav.StackDepth > 1 && NavigationPage.GetHasBackButton(cur);
                if (bar)
                {
                    string barTitle = cur.Title ?? "";
                    Header.Add("title: " + Quote(barTitle) + (back ? "   [<- back]" : "") + "   (navigation depth " + nav.StackDepth + ")");
                }
                else
                {
                    Header.Add((string.IsNullOrEmpty(title) ? "" : "title: " + Quote(title) + "   ") + "(no navigation bar; depth " + nav.StackDepth + ")");
                }
            }
            else if (!string.IsNullOrEmpty(title))
            {
                Header.Add("title: " + Quote(title) + "   (no navigation bar)");
            }

            foreach (var p in chain)
                ScanNames(p);

            if (nav != null && nav.CurrentPage != null && NavigationPage.GetHasNavigationBar(nav.CurrentPage))
            {
                foreach (var p in toolbarPages)
                    foreach (var t in p.ToolbarItems)
                    {
                        if (!t.IsVisible()) continue;
                        string text = !string.IsNullOrEmpty(t.Text) ? t.Text : ImageText(t.IconImageSource);
                        string badge = Badge(t);
                        string disp = "ToolbarItem" + NameOf(t) + ": [" + text + "]"
                            + (t.Order == ToolbarItemOrder.Secondary ? " (menu)" : "")
                            + (string.IsNullOrEmpty(badge) ? "" : " (badge " + badge + ")")
                            + (t.IsEnabled ? "" : " (disabled)");
                        Add("toolbar", t, text, disp, 0);
                    }
            }

            foreach (var p in chain)
            {
                if (p is TabbedPage tp)
                {
                    foreach (var child in tp.Children)
                        Add("tab", child, child.Title ?? "", "Tab: " + (child == tp.CurrentPage ? "*" + child.Title + "*" : child.Title), 0);
                }
                else if (p is CarouselPage cp)
                {
                    int i = cp.Children.IndexOf(cp.CurrentPage);
                    Header.Add("carousel page " + (i + 1) + " of " + cp.Children.Count + " (swipe left/right)");
                }
                else if (p is FlyoutPage fp && fp.IsPresented)
                {
                    Header.Add("flyout open");
                }
            }

            foreach (var p in chain)
            {
                if (p is ContentPage content) Walk(content.Content, 0);
            }

            foreach (var d in HeadlessForms.Dialogs)
            {
                Footer.Add(d.Kind + ": " + Quote(d.Title) + (string.IsNullOrEmpty(d.Message) ? "" : "  " + Quote(d.Message)));
                if (d.Kind == "prompt")
                    Footer.Add("  input: " + Quote(d.InitialValue ?? "") + (string.IsNullOrEmpty(d.Placeholder) ? "" : " placeholder " + Quote(d.Placeholder)));
                Footer.Add("  buttons: " + string.Join(" | ", d.Buttons));
            }
            if (HeadlessForms.Dialogs.Count > 0)
                Footer.Add("(answer BUTTON" + (HeadlessForms.TopDialog?.Kind == "prompt" ? " [TEXT]" : "") + ", or back)");
        }

        public void Print()
        {
            var sb = new StringBuilder();
            foreach (var h in Header) sb.AppendLine(h);
            foreach (var it in Items)
                sb.AppendLine(it.Number.ToString(CultureInfo.InvariantCulture).PadLeft(3) + ". " + new string(' ', it.Depth * 2) + it.Display);
            if (Items.Count == 0) sb.AppendLine("  (nothing to show)");
            foreach (var f in Footer) sb.AppendLine(f);
            Console.Write(sb.ToString());
        }

        // ------------------------------------------------------------------ walking

        ScreenItem Add(string kind, object target, string text, string display, int depth)
        {
            var it = new ScreenItem { Number = Items.Count + 1, Kind = kind, Target = target, Text = OneLine(text), Display = display?.Replace("\r", "").Replace("\n", "\\n"), Depth = depth, Name = NameRaw(target) };
            Items.Add(it);
            return it;
        }

        void Walk(Element e, int depth)
        {
            if (e == null) return;
            if (e is VisualElement ve && !ve.IsVisible) return;
            if (!IsFormsType(e.GetType())) ScanNames(e);

            if (e is ListView lv) { WalkList(lv, depth); return; }
            if (e is ItemsView iv) { WalkItems(iv, depth); return; }
            if (e is TableView tv) { WalkTable(tv, depth); return; }

            bool inRow = _row != null;
            string kind = e.GetType().Name;
            string text;
            string state = Describe(e, out text);
            string gestures = Gestures(e);
            bool actionable = IsActionable(e) || gestures.Length > 0;
            bool isLayout = e is Layout;

            if (inRow && !actionable)
            {
                if (!string.IsNullOrEmpty(text)) _rowTexts.Add(text);
                _pendingEntries.Clear();
            }
            else if (state != null || gestures.Length > 0 || _pendingEntries.Count > 0)
            {
                string disp = kind + NameOf(e) + (state != null ? ": " + state : "") + gestures + Disabled(e) + Shade(e);
                Add(kind, e, text, disp, depth);
                FlushLibraryEntries(depth + 1);
                if (isLayout) depth++;
            }

            if (isLayout)
            {
                foreach (var child in ((IElementController)e).LogicalChildren.ToList())
                    if (!(child is Page)) Walk(child, depth);
            }
        }

        void WalkList(ListView lv, int depth)
        {
            var til = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
            int count = 0;
            try
            {
                if (lv.IsGroupingEnabled) for (int g = 0; g < til.Count; g++) count += til.GetGroup(g).Count;
                else count = til.Count;
            }
            catch (Exception ex) { Add("ListView", lv, "", "ListView" + NameOf(lv) + ": (cannot list rows: " + ex.Message + ")", depth); return; }
            Add("ListView", lv, "", "ListView" + NameOf(lv) + ": " + count + " row" + (count == 1 ? "" : "s")
                + (lv.IsRefreshing ? " (refreshing)" : "") + (lv.SelectedItem != null ? " (one selected)" : ""), depth);
            if (lv.Header is View hv) Walk(hv, depth + 1);
            else if (lv.Header != null) Add("Label", lv, lv.Header.ToString(), "header: " + Quote(lv.Header.ToString()), depth + 1);
            if (lv.IsGroupingEnabled)
            {
                for (int g = 0; g < til.Count; g++)
                {
                    var group = til.GetGroup(g);
                    var head = group.HeaderContent;
                    if (head != null) { var texts = new List<string>(); CellTexts(head, texts); Add("Label", head, string.Join(" | ", texts), "group: " + Quote(string.Join(" | ", texts)), depth + 1); }
                    for (int i = 0; i < group.Count; i++) WalkRow(lv, g, i, group[i], depth + 1);
                }
            }
            else
            {
                for (int i = 0; i < til.Count; i++) WalkRow(lv, 0, i, til[i], depth + 1);
            }
            if (lv.Footer is View fv) Walk(fv, depth + 1);
        }

        void WalkRow(ListView lv, int group, int index, Cell cell, int depth)
        {
            var row = WalkCell(cell, index, depth);
            row.List = lv; row.Group = group;
            row.Display = "row " + (index + 1) + ": " + row.Text + (cell.IsEnabled ? "" : " (disabled)")
                + (lv.SelectedItem != null && Equals(lv.SelectedItem, cell.BindingContext) ? " (selected)" : "");
        }

        /// <summary>Adds a list or table row for the cell, with the texts of the cell and of its view.</summary>
        ScreenItem WalkCell(Cell cell, int index, int depth)
        {
            var row = Add("row", cell, "", null, depth);
            row.Index = index;
            RowOf[cell] = row;
            var texts = new List<string>();
            CellTexts(cell, texts);
            if (cell is ViewCell vc && vc.View != null)
            {
                var saveRow = _row; var saveTexts = _rowTexts;
                _row = row; _rowTexts = texts;
                Walk(vc.View, depth + 1);
                _row = saveRow; _rowTexts = saveTexts;
            }
            row.Text = OneLine(string.Join(" | ", texts));
            return row;
        }

        void CellTexts(Cell cell, List<string> texts)
        {
            switch (cell)
            {
                case EntryCell ec:
                    texts.Add(ec.Label); texts.Add(Quote(ec.Text ?? "") + (string.IsNullOrEmpty(ec.Placeholder) ? "" : " placeholder " + Quote(ec.Placeholder))); break;
                case SwitchCell sc: texts.Add(sc.Text); texts.Add(sc.On ? "on" : "off"); break;
                case TextCell tc: // ImageCell too
                    if (!string.IsNullOrEmpty(tc.Text)) texts.Add(tc.Text);
                    if (!string.IsNullOrEmpty(tc.Detail)) texts.Add(tc.Detail);
                    if (tc is ImageCell ic && ic.ImageSource != null) texts.Add(ImageText(ic.ImageSource));
                    break;
            }
            texts.RemoveAll(string.IsNullOrEmpty);
        }

        void WalkTable(TableView tv, int depth)
        {
            Add("TableView", tv, "", "TableView" + NameOf(tv) + (string.IsNullOrEmpty(tv.Root?.Title) ? "" : ": " + Quote(tv.Root.Title)), depth);
            if (tv.Root == null) return;
            foreach (var section in tv.Root)
            {
                if (!string.IsNullOrEmpty(section.Title)) Add("Label", section, section.Title, "section: " + Quote(section.Title), depth + 1);
                int i = 0;
                foreach (var cell in section)
                {
                    var row = WalkCell(cell, i++, depth + 1);
                    row.Display = "row: " + row.Text;
                }
            }
        }

        void WalkItems(ItemsView iv, int depth)
        {
            var items = new List<object>();
            if (iv.ItemsSource != null)
            {
                bool grouped = iv is GroupableItemsView g && g.IsGrouped;
                foreach (var x in iv.ItemsSource)
                {
                    if (grouped && x is IEnumerable inner && !(x is string)) { foreach (var y in inner) items.Add(y); }
                    else items.Add(x);
                }
            }
            var carousel = iv as CarouselView;
            Add(iv.GetType().Name, iv, "", iv.GetType().Name + NameOf(iv) + ": " + items.Count + " item" + (items.Count == 1 ? "" : "s")
                + (carousel != null ? " (showing " + (carousel.Position + 1) + ")" : ""), depth);
            if (iv is StructuredItemsView siv && siv.Header is View hv) Walk(hv, depth + 1);
            if (items.Count == 0)
            {
                if (iv.EmptyView is View ev) Walk(ev, depth + 1);
                else if (iv.EmptyView != null) Add("Label", iv, iv.EmptyView.ToString(), "empty: " + Quote(iv.EmptyView.ToString()), depth + 1);
            }
            // Every item gets a realized view and a numbered entry here (in a CarouselView only
            // the one at Position), unlike a CollectionView on a device, whose renderer builds
            // item views only for the items scrolled into view.
            for (int i = 0; i < items.Count; i++)
            {
                if (carousel != null && i != carousel.Position) continue;
                var item = items[i];
                var row = Add("item", item, "", null, depth + 1);
                row.Items = iv; row.DataItem = item; row.Index = i;
                var texts = new List<string>();
                var view = ItemView(iv, item);
                if (view != null)
                {
                    RowOf[view] = row;
                    var saveRow = _row; var saveTexts = _rowTexts;
                    _row = row; _rowTexts = texts;
                    Walk(view, depth + 2);
                    _row = saveRow; _rowTexts = saveTexts;
                }
                else if (item != null) texts.Add(item.ToString());
                row.Text = OneLine(string.Join(" | ", texts));
                bool selected = iv is SelectableItemsView sel && (Equals(sel.SelectedItem, item) || (sel.SelectedItems?.Contains(item) ?? false));
                row.Display = "item " + (i + 1) + ": " + row.Text + (selected ? " (selected)" : "");
            }
            if (iv is StructuredItemsView siv2 && siv2.Footer is View fv) Walk(fv, depth + 1);
        }

        static View ItemView(ItemsView iv, object item)
        {
            if (item == null || iv.ItemTemplate == null) return null;
            var cache = ItemViews.GetOrCreateValue(iv);
            if (cache.TryGetValue(item, out var v) && v.BindingContext == item) return v;
            var template = iv.ItemTemplate is DataTemplateSelector s ? s.SelectTemplate(item, iv) : iv.ItemTemplate;
            var content = template?.CreateContent();
            v = content as View ?? (content as ViewCell)?.View;
            if (v == null) return null;
            v.BindingContext = item;
            // The template's view is parented and marked platform-enabled by hand here, where on a
            // device the CollectionView's renderer does both when it realizes an item; the cached
            // view is reused only while its BindingContext is still this item.
            v.Parent = iv;
            v.IsPlatformEnabled = true;
            cache[item] = v;
            return v;
        }

        // ------------------------------------------------------------------ describing

        static bool IsFormsType(Type t) => t.Assembly == typeof(Element).Assembly;

        static bool IsActionable(Element e) =>
            e is Button || e is ImageButton || e is InputView || e is SearchBar || e is Picker || e is DatePicker || e is TimePicker
            || e is Switch || e is CheckBox || e is RadioButton || e is Slider || e is Stepper
            || (!IsFormsType(e.GetType()) && !(e is Layout));

        /// <summary>The state line of an element, or null when it shows nothing worth a line; text = what a reference matches.</summary>
        string Describe(Element e, out string text)
        {
            text = "";
            switch (e)
            {
                case Label l:
                    text = LabelText(l);
                    return string.IsNullOrEmpty(text) && _names.ContainsKey(l) == false ? null : Quote(text);
                case Button b:
                    text = b.Text ?? ImageText(b.ImageSource);
                    return "[" + text + "]";
                case ImageButton ib:
                    text = ImageText(ib.Source);
                    return "[" + text + "]";
                case Image img:
                    text = ImageText(img.Source);
                    return string.IsNullOrEmpty(text) ? null : text;
                case Entry en:
                    text = en.Text ?? "";
                    return Quote(en.IsPassword ? new string('*', text.Length) : text)
                        + (string.IsNullOrEmpty(en.Placeholder) ? "" : " placeholder " + Quote(en.Placeholder))
                        + (en.IsReadOnly ? " (read-only)" : "") + Focus(en);
                case Editor ed:
                    text = ed.Text ?? "";
                    return Quote(text) + (string.IsNullOrEmpty(ed.Placeholder) ? "" : " placeholder " + Quote(ed.Placeholder))
                        + (ed.IsReadOnly ? " (read-only)" : "") + Focus(ed);
                case SearchBar sb:
                    text = sb.Text ?? "";
                    return Quote(text) + (string.IsNullOrEmpty(sb.Placeholder) ? "" : " placeholder " + Quote(sb.Placeholder));
                case Picker p:
                    {
                        var names = PickerItems(p);
                        string sel = p.SelectedIndex >= 0 && p.SelectedIndex < names.Count ? names[p.SelectedIndex] : null;
                        text = sel ?? p.Title ?? "";
                        return (sel != null ? Quote(sel) : "(none chosen)") + (string.IsNullOrEmpty(p.Title) ? "" : " title " + Quote(p.Title))
                            + "  items: " + string.Join(" | ", names);
                    }
                case DatePicker dp:
                    text = dp.Date.ToString(string.IsNullOrEmpty(dp.Format) ? "d" : dp.Format, CultureInfo.CurrentCulture);
                    return Quote(text) + " (" + dp.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ")";
                case TimePicker tp:
                    text = DateTime.Today.Add(tp.Time).ToString(string.IsNullOrEmpty(tp.Format) ? "t" : tp.Format, CultureInfo.CurrentCulture);
                    return Quote(text) + " (" + tp.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture) + ")";
                case Switch sw:
                    return sw.IsToggled ? "on" : "off";
                case CheckBox cb:
                    return cb.IsChecked ? "[x]" : "[ ]";
                case RadioButton rb:
                    text = rb.Content?.ToString() ?? "";
                    return (rb.IsChecked ? "(o) " : "( ) ") + Quote(text);
                case Slider sl:
                    return sl.Value.ToString(CultureInfo.InvariantCulture) + " of " + sl.Minimum.ToString(CultureInfo.InvariantCulture) + ".." + sl.Maximum.ToString(CultureInfo.InvariantCulture);
                case Stepper st:
                    return st.Value.ToString(CultureInfo.InvariantCulture);
                case ProgressBar pb:
                    return Math.Round(pb.Progress * 100).ToString(CultureInfo.InvariantCulture) + "%";
                case ActivityIndicator ai:
                    return ai.IsRunning ? "(spinning)" : null;
                case WebView wv:
                    text = (wv.Source as UrlWebViewSource)?.Url ?? (wv.Source is HtmlWebViewSource h ? "(html)" : "");
                    return text;
                case BoxView _:
                    return null;
            }
            if (!IsFormsType(e.GetType()))
            {
                string s = LibraryState(e, out text);
                if (s != null || !(e is Layout)) return s ?? "";
            }
            return _names.ContainsKey(e) && !(e is Layout) ? "" : null;
        }

        static string Focus(VisualElement v) => HeadlessForms.Focused == v ? " (focused)" : "";

        static string Disabled(Element e) =>
            e is VisualElement v && !v.IsEnabled && (IsActionable(e) || Gestures(e).Length > 0) ? " (disabled)" : "";

        // A button's fill is what tells a chosen answer from an open one (e.g. a task's Yes/No): show it.
        static string Shade(Element e) =>
            e is Button b && b.BackgroundColor != Color.Default ? " (background #" + b.BackgroundColor.ToHex().Substring(3) + ")" : "";

        static string Gestures(Element e)
        {
            if (!(e is View v) || v.GestureRecognizers.Count == 0) return "";
            var parts = new List<string>();
            if (v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) parts.Add("tap");
            foreach (var sw in v.GestureRecognizers.OfType<SwipeGestureRecognizer>())
                parts.Add("swipe " + sw.Direction.ToString().ToLowerInvariant().Replace(", ", "/"));
            if (v.GestureRecognizers.OfType<PanGestureRecognizer>().Any()) parts.Add("pan");
            parts = parts.Distinct().ToList();
            return parts.Count == 0 ? "" : " (" + string.Join(", ", parts) + ")";
        }

        public static string LabelText(Label l)
        {
            if (l.FormattedText != null && l.FormattedText.Spans.Count > 0)
                return string.Concat(l.FormattedText.Spans.Select(s => s.Text));
            return l.Text ?? "";
        }

        public static List<string> PickerItems(Picker p)
        {
            var list = new List<string>();
            if (p.ItemsSource != null)
            {
                foreach (var x in p.ItemsSource)
                {
                    string s = x?.ToString() ?? "";
                    if (p.ItemDisplayBinding is Binding b && !string.IsNullOrEmpty(b.Path) && x != null)
                    {
                        var prop = x.GetType().GetProperty(b.Path);
                        if (prop != null) s = prop.GetValue(x)?.ToString() ?? "";
                    }
                    list.Add(s);
                }
            }
            else list.AddRange(p.Items);
            return list;
        }

        public static string ImageText(ImageSource src)
        {
            switch (src)
            {
                case null: return "";
                case FileImageSource f: return f.File ?? "";
                case UriImageSource u: return u.Uri?.ToString() ?? "";
                case FontImageSource fi: return fi.Glyph ?? "";
                case StreamImageSource _: return "(image)";
                default: return "(image)";
            }
        }

        static string Badge(ToolbarItem t)
        {
            try
            {
                var host = Type.GetType("CareWorker.Host.AndroidHost, Mono.Android");
                var m = host?.GetMethod("BadgeOf", new[] { typeof(ToolbarItem) });
                return m?.Invoke(null, new object[] { t }) as string;
            }
            catch { return null; }
        }

        /// <summary>The state of a library view's stand-in (schedule, map, signature pad, PIN view, progress bar):
        /// its own simple public properties and collection counts.</summary>
        string LibraryState(Element e, out string text)
        {
            text = "";
            var type = e.GetType();
            if (type.GetMethod("TapDate") != null && type.GetProperty("DisplayMonth") != null)
                return ScheduleState(e);
            var parts = new List<string>();
            for (var t = type; t != null && !IsFormsType(t) && t != typeof(object); t = t.BaseType)
            {
                foreach (var p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    if (p.GetIndexParameters().Length > 0 || !p.CanRead) continue;
                    object v;
                    try { v = p.GetValue(e); } catch { continue; }
                    if (v == null) continue;
                    var pt = v.GetType();
                    if (v is string s) { if (s.Length > 0) parts.Add(p.Name + "=" + Quote(s)); if (p.Name == "Text" || p.Name == "Pin") text = s; }
                    else if (pt.IsPrimitive || pt.IsEnum || v is decimal || v is DateTime || v is TimeSpan)
                        parts.Add(p.Name + "=" + Convert.ToString(v, CultureInfo.InvariantCulture));
                    else if (v is ICollection c) parts.Add(p.Name + ": " + c.Count);
                    else if (pt.Name == "MapSpan")
                        parts.Add(p.Name + "=" + v);
                    if (parts.Count >= 8) break;
                }
            }
            foreach (var propName in new[] { "Pins", "Appointments" })
            {
                var p = type.GetProperty(propName, BindingFlags.Public | BindingFlags.Instance);
                if (p == null) continue;
                IEnumerable list;
                try { list = p.GetValue(e) as IEnumerable; } catch { continue; }
                if (list == null || list is string) continue;
                foreach (var entry in list)
                    _pendingEntries.Add(new PendingEntry { Owner = e, Kind = propName == "Pins" ? "pin" : "appointment", Target = entry, Text = DescribeObject(entry) });
                break;
            }
            return parts.Count == 0 ? null : string.Join(", ", parts);
        }

        /// <summary>The schedule stand-in: its month, the days of the month that have appointments (tap = TapDate)
        /// and the open day's inline appointments (tap = TapAppointment). Its first layout (Load) happens here.</summary>
        string ScheduleState(Element e)
        {
            var type = e.GetType();
            if (type.GetProperty("IsLoaded")?.GetValue(e) is bool loaded && !loaded)
            {
                type.GetMethod("Load", Type.EmptyTypes)?.Invoke(e, null);
                TriggeredWork = true;
            }
            var month = (DateTime)type.GetProperty("DisplayMonth").GetValue(e);
            var selected = type.GetProperty("SelectedDate")?.GetValue(e) as DateTime?;
            var on = type.GetMethod("AppointmentsOn", new[] { typeof(DateTime) });
            int total = 0;
            for (var day = month; day.Month == month.Month; day = day.AddDays(1))
            {
                var list = on?.Invoke(e, new object[] { day }) as IList;
                if (list == null || list.Count == 0) continue;
                total += list.Count;
                var names = list.Cast<object>().Select(DescribeSubject).ToList();
                _pendingEntries.Add(new PendingEntry { Owner = e, Kind = "day", Target = day, Text = day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                    Display = "day " + day.ToString("yyyy-MM-dd ddd", CultureInfo.InvariantCulture) + ": " + string.Join("; ", names)
                        + (selected == day ? " (selected)" : "") });
            }
            if (type.GetProperty("InlineAppointments")?.GetValue(e) is IEnumerable inline)
            {
                var views = type.GetProperty("InlineAppointmentViews")?.GetValue(e) as IList;
                int i = 0;
                foreach (var appointment in inline)
                {
                    string desc = DescribeObject(appointment);
                    if (views != null && i < views.Count && views[i] is View v)
                    {
                        var texts = new List<string>();
                        CollectTexts(v, texts);
                        if (texts.Count > 0) desc = string.Join(" | ", texts);
                    }
                    i++;
                    _pendingEntries.Add(new PendingEntry { Owner = e, Kind = "appointment", Target = appointment, Text = desc });
                }
            }
            return "month " + month.ToString("yyyy-MM", CultureInfo.InvariantCulture) + " (" + type.GetProperty("ScheduleView")?.GetValue(e) + "), "
                + total + " appointment" + (total == 1 ? "" : "s") + " this month"
                + (selected.HasValue ? ", day " + selected.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + " open" : "")
                + "  (tap a day, swipe left/right for the month)";
        }

        static string DescribeSubject(object o)
        {
            foreach (var name in new[] { "Subject", "EventName" })
            {
                var v = o?.GetType().GetProperty(name)?.GetValue(o) as string;
                if (!string.IsNullOrEmpty(v)) return v;
            }
            return DescribeObject(o);
        }

        static void CollectTexts(Element e, List<string> texts)
        {
            if (e is VisualElement ve && !ve.IsVisible) return;
            if (e is Label l) { var t = LabelText(l); if (t.Length > 0) texts.Add(t); }
            else if (e is Button b && !string.IsNullOrEmpty(b.Text)) texts.Add(b.Text);
            if (e is Layout)
                foreach (var c in ((IElementController)e).LogicalChildren) CollectTexts(c, texts);
        }

        sealed class PendingEntry
        {
            public object Owner; public string Kind; public object Target; public string Text; public string Display;
        }

        /// <summary>True when building the screen started app work (a library view's first layout): settle and capture again.</summary>
        public bool TriggeredWork;

        readonly List<PendingEntry> _pendingEntries = new List<PendingEntry>();

        void FlushLibraryEntries(int depth)
        {
            int n = 0;
            string lastKind = null;
            foreach (var pe in _pendingEntries)
            {
                if (pe.Kind != lastKind) { n = 0; lastKind = pe.Kind; }
                var it = Add(pe.Kind, pe.Target, pe.Text, pe.Display ?? pe.Kind + " " + (++n) + ": " + pe.Text, depth);
                it.Owner = pe.Owner;
            }
            _pendingEntries.Clear();
        }

        static string DescribeObject(object o)
        {
            if (o == null) return "";
            var parts = new List<string>();
            foreach (var name in new[] { "Subject", "EventName", "Label", "Address", "StartTime", "EndTime", "From", "To", "Position", "Notes" })
            {
                var p = o.GetType().GetProperty(name);
                if (p == null) continue;
                object v;
                try { v = p.GetValue(o); } catch { continue; }
                if (v == null) continue;
                string s = v is DateTime dt ? dt.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture);
                if (v.GetType().Name == "Position")
                {
                    var lat = v.GetType().GetProperty("Latitude")?.GetValue(v);
                    var lon = v.GetType().GetProperty("Longitude")?.GetValue(v);
                    s = Convert.ToString(lat, CultureInfo.InvariantCulture) + "," + Convert.ToString(lon, CultureInfo.InvariantCulture);
                }
                if (!string.IsNullOrEmpty(s)) parts.Add(s);
            }
            return parts.Count > 0 ? string.Join(" | ", parts) : o.ToString();
        }

        // ------------------------------------------------------------------ names

        /// <summary>x:Name fields are private fields of the page (or custom view) class: reflect them.</summary>
        void ScanNames(object owner)
        {
            if (owner == null || !_scanned.Add(owner)) return;
            for (var t = owner.GetType(); t != null && !IsFormsType(t) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!typeof(BindableObject).IsAssignableFrom(f.FieldType) || f.Name.Contains("<")) continue;
                    object v;
                    try { v = f.GetValue(owner); } catch { continue; }
                    if (v != null && !_names.ContainsKey(v)) _names[v] = f.Name;
                }
            }
        }

        string NameRaw(object o) => o != null && _names.TryGetValue(o, out var n) ? n : null;
        string NameOf(object o) { var n = NameRaw(o); return n == null ? "" : " " + n; }

        /// <summary>Text as a reference matches it: line breaks become spaces.</summary>
        public static string OneLine(string s) =>
            System.Text.RegularExpressions.Regex.Replace((s ?? "").Replace("\r", ""), "\\s*\n\\s*", " ");

        public static string Quote(string s) => "\"" + (s ?? "").Replace("\r", "").Replace("\n", "\\n") + "\"";
    }

    static class ToolbarItemExtensions
    {
        // ToolbarItem has no IsVisible in Forms 5; every item in ToolbarItems shows.
        public static bool IsVisible(this ToolbarItem item) => true;
    }
}
