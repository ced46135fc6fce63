// Stands in for the person's fingers and the phone's OS: each command does what a touch, the keyboard, a system
// dialog or the OS would do to the app (through the same Forms entry points a renderer uses).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using CareWorker.Host;
using Xamarin.Forms;

namespace CareWorker.Launcher
{
    sealed class Commands
    {
        readonly Launcher _launcher;

        public Commands(Launcher launcher) { _launcher = launcher; }

        public const string Help =
            "commands: show | tap REF | swipe [REF] left|right | type REF TEXT | pick REF ITEM | date REF yyyy-MM-dd | "
            + "time REF HH:mm | toggle REF | sign REF | answer BUTTON [TEXT] | back | pause | resume | wait SECONDS | "
            + "network on|off | location LAT LON|on|off | camera FILE | gallery FILE | contacts | push TITLE|TEXT | quit  "
            + "(REF = number, x:Name or text on the screen)";

        public bool IsQuit(string line) => Verb(line, out _) == "quit";

        static string Verb(string line, out string rest)
        {
            int sp = line.IndexOf(' ');
            string verb = (sp < 0 ? line : line.Substring(0, sp)).ToLowerInvariant();
            rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            return verb;
        }

        public void Execute(string line)
        {
            string verb = Verb(line, out string rest);
            switch (verb)
            {
                case "show": break;
                case "tap": NoDialog(); Tap(Need(rest, "tap REF")); break;
                case "swipe": NoDialog(); Swipe(Need(rest, "swipe [REF] left|right")); break;
                case "type": NoDialog(); TypeText(Need(rest, "type REF TEXT")); break;
                case "pick": NoDialog(); Pick(Need(rest, "pick REF ITEM")); break;
                case "date": NoDialog(); SetDate(Need(rest, "date REF yyyy-MM-dd")); break;
                case "time": NoDialog(); SetTime(Need(rest, "time REF HH:mm")); break;
                case "toggle": NoDialog(); Toggle(Need(rest, "toggle REF")); break;
                case "sign": NoDialog(); Sign(Need(rest, "sign REF")); break;
                case "answer": Answer(Need(rest, "answer BUTTON")); break;
                case "back": Back(); break;
                case "pause": _launcher.Background(); break;
                case "resume": _launcher.Foreground(); break;
                case "wait": Wait(Need(rest, "wait SECONDS")); break;
                case "network": Network(Need(rest, "network on|off")); break;
                case "location": Location(Need(rest, "location LAT LON")); break;
                case "camera": Picture(Need(rest, "camera FILE"), camera: true); break;
                case "gallery": Picture(Need(rest, "gallery FILE"), camera: false); break;
                case "contacts":
                    if (!AndroidHost.AnswerContacts()) throw new CommandError("no contact request is pending" + Pending());
                    break;
                case "push": Push(Need(rest, "push TITLE|TEXT")); break;
                default: throw new CommandError("unknown command \"" + verb + "\". " + Help);
            }
        }

        static string Need(string rest, string usage)
        {
            if (string.IsNullOrWhiteSpace(rest)) throw new CommandError("usage: " + usage);
            return rest;
        }

        void NoDialog()
        {
            if (_launcher.InBackground) throw new CommandError("the app is in the background (use resume)");
            var d = HeadlessForms.TopDialog;
            if (d != null) throw new CommandError("an " + d.Kind + " is open (" + Screen.Quote(d.Title) + "): answer it or press back first");
        }

        static string Pending()
        {
            var p = AndroidHost.PendingRequest;
            return string.IsNullOrEmpty(p) ? "" : " (pending: " + p + ")";
        }

        // ------------------------------------------------------------------ references

        /// <summary>Splits "REF rest": REF is a quoted text or one word.</summary>
        static string FirstToken(string s, out string rest)
        {
            s = s.Trim();
            if (s.StartsWith("\""))
            {
                int end = s.IndexOf('"', 1);
                if (end > 0) { rest = s.Substring(end + 1).Trim(); return s.Substring(1, end - 1); }
            }
            int sp = s.IndexOf(' ');
            rest = sp < 0 ? "" : s.Substring(sp + 1).Trim();
            return sp < 0 ? s : s.Substring(0, sp);
        }

        static string Unquote(string s)
        {
            s = s.Trim();
            return s.Length >= 2 && s.StartsWith("\"") && s.EndsWith("\"") ? s.Substring(1, s.Length - 2) : s;
        }

        /// <summary>Finds a screen item by number, x:Name or text (exact, then contained), preferring items that suit the command.</summary>
        static ScreenItem Resolve(Screen screen, string reference, Func<ScreenItem, bool> suits)
        {
            string r = Unquote(reference);
            if (int.TryParse(r, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n))
            {
                if (n >= 1 && n <= screen.Items.Count) return screen.Items[n - 1];
                throw new CommandError("no element number " + n + " on the screen (1.." + screen.Items.Count + ")");
            }
            var tests = new List<Func<ScreenItem, bool>>
            {
                it => it.Name == r,
                it => it.Name != null && string.Equals(it.Name, r, StringComparison.OrdinalIgnoreCase),
                it => string.Equals((it.Text ?? "").Trim(), Screen.OneLine(r).Trim(), StringComparison.OrdinalIgnoreCase),
                it => (it.Text ?? "").IndexOf(r, StringComparison.OrdinalIgnoreCase) >= 0,
            };
            foreach (var test in tests)
            {
                var found = screen.Items.Where(test).ToList();
                if (found.Count > 0) return found.FirstOrDefault(suits) ?? found[0];
            }
            throw new CommandError("no element \"" + r + "\" on the screen");
        }

        static string Label(ScreenItem it) => "#" + it.Number + " (" + it.Display + ")";

        // ------------------------------------------------------------------ tap

        static bool Tappable(ScreenItem it)
        {
            if (it.Kind == "toolbar" || it.Kind == "tab" || it.Kind == "row" || it.Kind == "item" || it.Kind == "appointment" || it.Kind == "pin" || it.Kind == "day") return true;
            if (!(it.Target is Element e)) return false;
            if (e is Button || e is ImageButton || e is CheckBox || e is Switch || e is RadioButton) return true;
            return e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
        }

        static string tapRef; // the text a tap named: picks the span of a label it names

        void Tap(string reference)
        {
            tapRef = Unquote(reference);
            var screen = Screen.Capture();
            var it = Resolve(screen, reference, Tappable);
            switch (it.Kind)
            {
                case "toolbar":
                    {
                        var t = (ToolbarItem)it.Target;
                        if (!t.IsEnabled) throw new CommandError(Label(it) + " is disabled");
                        ((IMenuItemController)t).Activate();
                        return;
                    }
                case "tab":
                    {
                        var page = (Page)it.Target;
                        ((TabbedPage)page.Parent).CurrentPage = page;
                        return;
                    }
                case "row": TapRow(it); return;
                case "item": TapItem(it); return;
                case "appointment": case "pin": case "day": TapLibraryEntry(it); return;
            }
            TapElement((Element)it.Target, it, screen);
        }

        static void TapElement(Element e, ScreenItem it, Screen screen)
        {
            if (e is VisualElement ve && !ve.IsEnabled) throw new CommandError(Label(it) + " is disabled");
            switch (e)
            {
                case Button b:
                    ((IButtonController)b).SendPressed();
                    ((IButtonController)b).SendReleased();
                    ((IButtonController)b).SendClicked();
                    return;
                case ImageButton ib:
                    ((IButtonController)ib).SendPressed();
                    ((IButtonController)ib).SendReleased();
                    ((IButtonController)ib).SendClicked();
                    return;
                case CheckBox cb: cb.IsChecked = !cb.IsChecked; return;
                case Switch sw: sw.IsToggled = !sw.IsToggled; return;
                case RadioButton rb: rb.IsChecked = true; return;
                case InputView _:
                    // On a device a tap on a field also shows the soft keyboard. Here only the
                    // focus moves, and text arrives only through a later type command.
                    HeadlessForms.SetFocus((VisualElement)e);
                    Console.WriteLine("(keyboard open: type " + it.Number + " TEXT)");
                    return;
                // On a device, tapping a picker opens its list, calendar or clock dialog. Here the
                // tap is refused, and the message names the command that sets the value in one
                // step.
                case Picker _: throw new CommandError(Label(it) + " is a picker: use pick " + it.Number + " ITEM");
                case DatePicker _: throw new CommandError(Label(it) + " is a date picker: use date " + it.Number + " yyyy-MM-dd");
                case TimePicker _: throw new CommandError(Label(it) + " is a time picker: use time " + it.Number + " HH:mm");
            }
            for (Element cur = e; cur != null && !(cur is Page); cur = cur.Parent)
            {
                if (cur is View v)
                {
                    var taps = v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                    if (taps.Count > 0)
                    {
                        if (!v.IsEnabled) throw new CommandError(Label(it) + " is disabled");
                        var single = taps.Where(t => t.NumberOfTapsRequired <= 1).ToList();
                        // A view whose only recognizers need two taps still reacts to a single tap
                        // command: all of its recognizers fire once, since no second tap is ever
                        // sent.
                        foreach (var t in single.Count > 0 ? single : taps) t.SendTapped(v);
                        return;
                    }
                    if (cur != e && (cur is Button || cur is ImageButton)) { TapElement(cur, it, screen); return; }
                }
                if (screen.RowOf.TryGetValue(cur, out var row))
                {
                    if (row.Kind == "row") TapRow(row); else TapItem(row);
                    return;
                }
            }
            if (e is Label l && l.FormattedText != null)
            {
                foreach (var span in l.FormattedText.Spans.Where(s => (s.Text ?? "").IndexOf(tapRef, StringComparison.OrdinalIgnoreCase) >= 0).Concat(l.FormattedText.Spans))
                {
                    var taps = span.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                    if (taps.Count == 0) continue;
                    foreach (var t in taps) t.SendTapped(l);
                    return;
                }
            }
            if (!(e is Layout) && e.GetType().Assembly != typeof(Element).Assembly && InvokeLibrary(e, new[] { "Tap", "SendTapped", "OnTapped" }))
                return;
            throw new CommandError(Label(it) + " is not tappable");
        }

        static void TapRow(ScreenItem row)
        {
            var cell = (Cell)row.Target;
            if (!cell.IsEnabled) throw new CommandError(Label(row) + " is disabled");
            if (row.List != null)
            {
                row.List.NotifyRowTapped(row.Group, row.Index, cell, false);
                return;
            }
            if (cell.Parent is TableView tv)
            {
                var model = ((ITableViewController)tv).Model;
                for (int s = 0; s < model.GetSectionCount(); s++)
                    for (int r = 0; r < model.GetRowCount(s); r++)
                        if (model.GetCell(s, r) == cell) { model.RowSelected(s, r); return; }
            }
            typeof(Cell).GetMethod("OnTapped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.Invoke(cell, null);
        }

        static void TapItem(ScreenItem row)
        {
            if (row.Items is CarouselView) throw new CommandError(Label(row) + " is a carousel item: swipe it");
            var sel = row.Items as SelectableItemsView;
            if (sel == null || sel.SelectionMode == SelectionMode.None)
                throw new CommandError(Label(row) + " is not tappable (the list has no selection)");
            if (sel.SelectionMode == SelectionMode.Single) sel.SelectedItem = row.DataItem;
            else
            {
                var list = sel.SelectedItems ?? new List<object>();
                if (list.Contains(row.DataItem)) list.Remove(row.DataItem); else list.Add(row.DataItem);
                sel.SelectedItems = list;
            }
        }

        /// <summary>A schedule appointment or map pin: the library stand-in raises its event through a public method
        /// that takes the entry (e.g. the schedule's appointment tap).</summary>
        static void TapLibraryEntry(ScreenItem it)
        {
            var owner = it.Owner;
            var entry = it.Target;
            if (entry != null)
            {
                // a method of the entry itself (a pin's click)
                foreach (var m in entry.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
                    if (m.GetParameters().Length == 0 && (m.Name.StartsWith("SendMarkerClick") || m.Name == "SendTap" || m.Name == "Tap" || m.Name.StartsWith("SendClick")))
                    {
                        m.Invoke(entry, null);
                        return;
                    }
            }
            if (owner != null)
            {
                var methods = owner.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .Where(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(entry))
                    .OrderByDescending(m => m.Name.IndexOf("Tap", StringComparison.OrdinalIgnoreCase) >= 0)
                    .ToList();
                if (methods.Count > 0)
                {
                    methods[0].Invoke(owner, new[] { entry });
                    return;
                }
            }
            throw new CommandError(Label(it) + " cannot be tapped here");
        }

        static bool InvokeLibrary(object target, string[] names, params object[] args)
        {
            foreach (var name in names)
            {
                var m = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                if (m == null) continue;
                m.Invoke(target, args);
                return true;
            }
            return false;
        }

        // ------------------------------------------------------------------ swipe

        void Swipe(string rest)
        {
            rest = rest.Trim();
            int sp = rest.LastIndexOf(' ');
            string dirText = (sp < 0 ? rest : rest.Substring(sp + 1)).ToLowerInvariant();
            string reference = sp < 0 ? "" : rest.Substring(0, sp).Trim();
            SwipeDirection dir;
            switch (dirText)
            {
                case "left": dir = SwipeDirection.Left; break;
                case "right": dir = SwipeDirection.Right; break;
                default: throw new CommandError("usage: swipe [REF] left|right");
            }
            var screen = Screen.Capture();
            if (reference.Length == 0)
            {
                foreach (var item in screen.Items)
                    if (item.Target is Element el && TrySwipe(el, dir, onlyOwn: true)) return;
                if (SwipeCarouselPage(dir)) return;
                foreach (var item in screen.Items)
                    if (item.Target is CarouselView cv) { SwipeCarousel(cv, dir); return; }
                throw new CommandError("nothing on the screen reacts to a swipe " + dirText);
            }
            var it = Resolve(screen, reference, x => x.Target is View v && v.GestureRecognizers.OfType<SwipeGestureRecognizer>().Any());
            if (it.Kind == "item" && it.Items is CarouselView cview) { SwipeCarousel(cview, dir); return; }
            if (it.Target is Element e && TrySwipe(e, dir, onlyOwn: false)) return;
            if (SwipeCarouselPage(dir)) return;
            throw new CommandError(Label(it) + " does not react to a swipe " + dirText);
        }

        static bool TrySwipe(Element e, SwipeDirection dir, bool onlyOwn)
        {
            for (Element cur = e; cur != null && !(cur is Page); cur = cur.Parent)
            {
                if (cur is View v)
                {
                    var swipes = v.GestureRecognizers.OfType<SwipeGestureRecognizer>().Where(s => (s.Direction & dir) == dir).ToList();
                    if (swipes.Count > 0)
                    {
                        foreach (var s in swipes) s.SendSwiped(v, dir);
                        return true;
                    }
                }
                if (cur is CarouselView cv) { SwipeCarousel(cv, dir); return true; }
                // a library view that pages by month (the schedule stand-in)
                if (InvokeLibrary(cur, new[] { dir == SwipeDirection.Left ? "NextMonth" : "PreviousMonth" })) return true;
                if (onlyOwn) return false;
            }
            return false;
        }

        static void SwipeCarousel(CarouselView cv, SwipeDirection dir)
        {
            int count = cv.ItemsSource?.Cast<object>().Count() ?? 0;
            int next = cv.Position + (dir == SwipeDirection.Left ? 1 : -1);
            if (cv.Loop && count > 0) next = (next + count) % count;
            if (next < 0 || next >= count) throw new CommandError("the carousel is at its " + (next < 0 ? "first" : "last") + " item");
            // The position jumps straight to the neighbouring item, without the drag and scroll a
            // finger would make first.
            cv.Position = next;
        }

        static bool SwipeCarouselPage(SwipeDirection dir)
        {
            var cp = HeadlessForms.VisibleChain.OfType<CarouselPage>().LastOrDefault();
            if (cp == null) return false;
            int i = cp.Children.IndexOf(cp.CurrentPage) + (dir == SwipeDirection.Left ? 1 : -1);
            if (i < 0 || i >= cp.Children.Count) throw new CommandError("the carousel page is at its " + (i < 0 ? "first" : "last") + " page");
            cp.CurrentPage = cp.Children[i];
            return true;
        }

        // ------------------------------------------------------------------ keyboard and pickers

        void TypeText(string rest)
        {
            string reference = FirstToken(rest, out string text);
            text = Unquote(text);
            var screen = Screen.Capture();
            var it = Resolve(screen, reference, x => x.Target is InputView || x.Target is SearchBar || IsPinView(x.Target));
            if (IsPinView(it.Target))
            {
                if (!InvokeLibrary(it.Target, new[] { "EnterPin" }, text)) throw new CommandError(Label(it) + " takes no PIN");
                return;
            }
            if (!(it.Target is VisualElement ve) || !(it.Target is InputView || it.Target is SearchBar))
                throw new CommandError(Label(it) + " takes no text");
            if (!ve.IsEnabled) throw new CommandError(Label(it) + " is disabled");
            if (it.Target is InputView input && input.IsReadOnly) throw new CommandError(Label(it) + " is read-only");
            if (it.Target is InputView kb && (kb.Keyboard == Keyboard.Numeric || kb.Keyboard == Keyboard.Telephone))
            {
                // Android's number / phone keyboards have no letter keys.
                string allowed = kb.Keyboard == Keyboard.Numeric ? "0123456789.,-" : "0123456789+*#(),.-/N; ";
                var bad = text.FirstOrDefault(ch => allowed.IndexOf(ch) < 0);
                if (bad != default(char)) throw new CommandError(Label(it) + " has a " + (kb.Keyboard == Keyboard.Numeric ? "number" : "phone") + " keyboard: no key '" + bad + "'");
            }
            HeadlessForms.SetFocus(ve);
            int max = it.Target is InputView iv ? iv.MaxLength : int.MaxValue;
            if (max >= 0 && text.Length > max) text = text.Substring(0, max);
            // Typing after selecting all: each key press changes the text once.
            if (text.Length == 0) SetText(it.Target, "");
            for (int i = 1; i <= text.Length; i++) SetText(it.Target, text.Substring(0, i));
            if (it.Target is Entry entry)
            {
                // the keyboard's action key (Done): Completed, and the field lets the focus go
                entry.SendCompleted();
                HeadlessForms.SetFocus(null);
            }
            else if (it.Target is SearchBar sb)
            {
                ((ISearchBarController)sb).OnSearchButtonPressed();
                HeadlessForms.SetFocus(null);
            }
        }

        static void SetText(object target, string text)
        {
            if (target is InputView iv) iv.Text = text;
            else if (target is SearchBar sb) sb.Text = text;
        }

        static bool IsPinView(object o) =>
            o != null && o.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Any(m => m.Name == "EnterPin");

        void Pick(string rest)
        {
            string reference = FirstToken(rest, out string item);
            item = Unquote(item);
            var screen = Screen.Capture();
            var it = Resolve(screen, reference, x => x.Target is Picker);
            if (!(it.Target is Picker p)) throw new CommandError(Label(it) + " is not a picker");
            if (!p.IsEnabled) throw new CommandError(Label(it) + " is disabled");
            var names = Screen.PickerItems(p);
            int index = names.FindIndex(x => x == item);
            if (index < 0) index = names.FindIndex(x => string.Equals(x, item, StringComparison.OrdinalIgnoreCase));
            if (index < 0 && int.TryParse(item, out int n) && n >= 1 && n <= names.Count) index = n - 1;
            if (index < 0) index = names.FindIndex(x => x.IndexOf(item, StringComparison.OrdinalIgnoreCase) >= 0);
            if (index < 0) throw new CommandError("\"" + item + "\" is not an item of " + Label(it) + ": " + string.Join(" | ", names));
            HeadlessForms.SetFocus(p);
            // The picker is focused, set and unfocused in one step. A person could also close the
            // dialog without choosing, which no command here does.
            p.SelectedIndex = index;
            HeadlessForms.SetFocus(null);
        }

        void SetDate(string rest)
        {
            string reference = FirstToken(rest, out string value);
            var screen = Screen.Capture();
            var it = Resolve(screen, reference, x => x.Target is DatePicker || (x.Target != null && x.Target.GetType().GetMethod("TapDate") != null));
            if (it.Target != null && it.Target.GetType().GetMethod("TapDate") != null && !(it.Target is DatePicker))
            {
                // the schedule stand-in: show the month and tap the day
                if (!DateTime.TryParseExact(Unquote(value), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day))
                    throw new CommandError("usage: date REF yyyy-MM-dd");
                InvokeLibrary(it.Target, new[] { "MoveToMonth" }, day);
                InvokeLibrary(it.Target, new[] { "TapDate" }, day);
                return;
            }
            if (!(it.Target is DatePicker dp)) throw new CommandError(Label(it) + " is not a date picker");
            if (!dp.IsEnabled) throw new CommandError(Label(it) + " is disabled");
            if (!DateTime.TryParseExact(Unquote(value), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                throw new CommandError("usage: date REF yyyy-MM-dd");
            if (date < dp.MinimumDate.Date || date > dp.MaximumDate.Date)
                throw new CommandError("the date picker allows " + dp.MinimumDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
                    + " .. " + dp.MaximumDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            HeadlessForms.SetFocus(dp);
            dp.Date = date;
            HeadlessForms.SetFocus(null);
        }

        void SetTime(string rest)
        {
            string reference = FirstToken(rest, out string value);
            var screen = Screen.Capture();
            var it = Resolve(screen, reference, x => x.Target is TimePicker);
            if (!(it.Target is TimePicker tp)) throw new CommandError(Label(it) + " is not a time picker");
            if (!tp.IsEnabled) throw new CommandError(Label(it) + " is disabled");
            if (!TimeSpan.TryParseExact(Unquote(value), @"h\:mm", CultureInfo.InvariantCulture, out var time) || time.TotalHours >= 24)
                throw new CommandError("usage: time REF HH:mm");
            HeadlessForms.SetFocus(tp);
            tp.Time = time;
            HeadlessForms.SetFocus(null);
        }

        void Toggle(string reference)
        {
            var screen = Screen.Capture();
            var it = Resolve(screen, reference, x => x.Target is Switch || x.Target is CheckBox || x.Target is SwitchCell || x.Target is RadioButton);
            if (it.Target is VisualElement ve && !ve.IsEnabled) throw new CommandError(Label(it) + " is disabled");
            switch (it.Target)
            {
                case Switch sw: sw.IsToggled = !sw.IsToggled; break;
                case CheckBox cb: cb.IsChecked = !cb.IsChecked; break;
                case RadioButton rb: rb.IsChecked = true; break;
                case SwitchCell sc: sc.On = !sc.On; break;
                default: throw new CommandError(Label(it) + " is not a switch or check box");
            }
        }

        void Sign(string reference)
        {
            var screen = Screen.Capture();
            var it = Resolve(screen, reference, x => x.Target != null && HasDraw(x.Target));
            if (it.Target == null || !HasDraw(it.Target)) throw new CommandError(Label(it) + " is not a signature pad");
            var draw = it.Target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == "Draw")
                .OrderBy(m => m.GetParameters().Length).First();
            var ps = draw.GetParameters();
            if (ps.Length == 0) { draw.Invoke(it.Target, null); return; }
            // One stroke: a wave across the pad.
            var points = new List<Point>();
            // Every sign command draws this same single stroke: 21 points, with x running from 10
            // to 250 in steps of 12 and y swinging between 30 and 90 around 60.
            for (int i = 0; i <= 20; i++) points.Add(new Point(10 + i * 12, 60 + 30 * Math.Sin(i / 3.0)));
            var t = ps[0].ParameterType;
            object arg;
            if (t.IsAssignableFrom(typeof(Point[]))) arg = points.ToArray();
            else if (t.IsAssignableFrom(typeof(List<Point>))) arg = points;
            else if (t.IsAssignableFrom(typeof(IEnumerable<IEnumerable<Point>>)) || t.IsAssignableFrom(typeof(List<IEnumerable<Point>>))) arg = new List<IEnumerable<Point>> { points };
            else throw new CommandError(Label(it) + ": cannot draw (" + draw + ")");
            var args = new object[ps.Length];
            args[0] = arg;
            for (int i = 1; i < ps.Length; i++) args[i] = ps[i].HasDefaultValue ? ps[i].DefaultValue : null;
            draw.Invoke(it.Target, args);
        }

        static bool HasDraw(object o) => o.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Any(m => m.Name == "Draw");

        // ------------------------------------------------------------------ dialogs, keys, OS

        void Answer(string rest)
        {
            var d = HeadlessForms.TopDialog;
            if (d == null) throw new CommandError("no alert, action sheet or prompt is open");
            string r = rest.Trim();
            string button = null, text = null;
            foreach (var b in d.Buttons.OrderByDescending(x => x.Length))
            {
                if (string.Equals(r, b, StringComparison.OrdinalIgnoreCase) || string.Equals(Unquote(r), b, StringComparison.OrdinalIgnoreCase)) { button = b; break; }
                if (r.StartsWith(b + " ", StringComparison.OrdinalIgnoreCase)) { button = b; text = Unquote(r.Substring(b.Length + 1)); break; }
                if (r.StartsWith("\"" + b + "\" ", StringComparison.OrdinalIgnoreCase)) { button = b; text = Unquote(r.Substring(b.Length + 3)); break; }
            }
            if (button == null)
            {
                string first = FirstToken(r, out string restText);
                button = d.FindButton(first);
                if (button != null && restText.Length > 0) text = Unquote(restText);
            }
            if (button == null) throw new CommandError("the " + d.Kind + " has no button \"" + r + "\": " + string.Join(" | ", d.Buttons));
            d.Press(button, text);
        }

        void Back()
        {
            if (_launcher.InBackground) throw new CommandError("the app is in the background (use resume)");
            if (HeadlessForms.SendBackButtonPressed()) return;
            // Nothing in the app took the key: the activity goes to the background (Android 12+ for a root activity).
            Console.WriteLine("(back: the app went to the background; resume brings it back)");
            _launcher.Background();
        }

        void Wait(string rest)
        {
            if (!double.TryParse(rest.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double secs) || secs < 0 || secs > 3600)
                throw new CommandError("usage: wait SECONDS");
            UiQueue.RunFor(TimeSpan.FromSeconds(secs));
        }

        void Network(string rest)
        {
            string v = rest.Trim().ToLowerInvariant();
            if (v != "on" && v != "off") throw new CommandError("usage: network on|off");
            var type = FindType("Xamarin.Essentials.Connectivity", "Xamarin.Essentials");
            var m = type?.GetMethod("SetNetworkAccess", BindingFlags.Public | BindingFlags.Static);
            if (m == null) throw new CommandError("the Xamarin.Essentials stand-in has no Connectivity.SetNetworkAccess");
            var accessType = m.GetParameters()[0].ParameterType;
            // On switches Essentials access to Internet and off switches it to None. No other
            // network state, such as local-only access, can be reached from here.
            m.Invoke(null, new[] { Enum.Parse(accessType, v == "on" ? "Internet" : "None") });
            // Off, no request leaves the device: each new HttpClient goes through a proxy that refuses it.
            onlineProxy = onlineProxy ?? System.Net.Http.HttpClient.DefaultProxy;
            // Unlike a phone going offline, this affects only HttpClient handlers that take the
            // default proxy. A client with its own proxy or with UseProxy off, and plain sockets,
            // still reach the network.
            System.Net.Http.HttpClient.DefaultProxy = v == "on" ? onlineProxy : new System.Net.WebProxy("http://127.0.0.1:9");
        }

        static System.Net.IWebProxy onlineProxy;

        void Location(string rest)
        {
            // "location off|on": the device's location switch.
            string v = rest.Trim().ToLowerInvariant();
            if (v == "on" || v == "off") { AndroidHost.LocationEnabled = v == "on"; return; }
            var parts = rest.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2
                || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double lat)
                || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double lon)
                || Math.Abs(lat) > 90 || Math.Abs(lon) > 180)
                throw new CommandError("usage: location LAT LON (degrees, e.g. location 40.7128 -74.0060)");
            AndroidHost.SetLocation(lat, lon);
        }

        void Picture(string rest, bool camera)
        {
            // A relative path resolves against the launcher's working directory on this machine.
            // The file then answers a pending request, standing in for a camera shot or a gallery
            // choice.
            string path = Path.GetFullPath(Unquote(rest));
            if (!File.Exists(path)) throw new CommandError("no file " + path);
            bool ok = camera ? AndroidHost.AnswerCamera(path) : AndroidHost.AnswerGallery(path);
            if (!ok) throw new CommandError("no " + (camera ? "camera" : "gallery") + " request is pending" + Pending());
        }

        void Push(string rest)
        {
            string title, text;
            int bar = rest.IndexOf('|');
            if (bar >= 0) { title = Unquote(rest.Substring(0, bar)); text = Unquote(rest.Substring(bar + 1)); }
            else { title = FirstToken(rest, out text); text = Unquote(text); }
            AndroidHost.Push(title, text);
        }

        static Type FindType(string fullName, string assemblyName)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = a.GetType(fullName);
                if (t != null) return t;
            }
            try { return Assembly.Load(assemblyName).GetType(fullName); } catch { return null; }
        }
    }
}
