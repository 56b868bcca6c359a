// Stands in for the Android device's screen and touch: starts the launcher activity the way the
// system does, shows the page on top as a numbered text list (with any open dialog) and acts on it
// as a finger would: tap, type, the back key, a dialog's button.
using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Runtime.Loader;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Application = Xamarin.Forms.Application;

namespace AndroidHost
{
    /// <summary>
    /// The device's screen. All its members must be called on the thread that launched the app:
    /// that thread is the app's main thread, and the screen runs the main thread's queue.
    /// </summary>
    public sealed class Screen
    {
        /// <summary>How long the main thread must stay without work before the screen counts as settled.</summary>
        public static TimeSpan Quiet { get; set; } = TimeSpan.FromMilliseconds(300);

        /// <summary>The longest a command waits for the app to settle.</summary>
        public static TimeSpan Cap { get; set; } = TimeSpan.FromSeconds(20);

        /// <summary>How many rows of a list fit on the screen (those get ItemAppearing).</summary>
        const int RowsOnScreen = 15;

        static readonly BindablePropertyKey IsFocusedKey =
            typeof(VisualElement).GetField("IsFocusedPropertyKey", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(null) as BindablePropertyKey;

        readonly Instrumentation instrumentation = new Instrumentation();
        readonly Looper looper;
        readonly List<Item> items = new List<Item>();
        readonly List<(ListView list, Cell cell)> rows = new List<(ListView, Cell)>();
        List<(ListView list, Cell cell)> rowsShown = new List<(ListView, Cell)>();
        string header = "";
        readonly int intentsAtLaunch;
        int intentsSeen;

        Screen(Activity activity, Looper looper, int intentsBefore)
        {
            Activity = activity;
            this.looper = looper;
            intentsAtLaunch = intentsSeen = intentsBefore;
        }

        /// <summary>The running launcher activity.</summary>
        public Activity Activity { get; }

        /// <summary>
        /// Starts the app as the launcher does: the calling thread becomes the main thread, the
        /// server address is set, and the [Activity(MainLauncher = true)] activity is created and
        /// gets OnCreate, OnStart and OnResume; then the screen waits until the app settles.
        /// </summary>
        public static Screen Launch(string webApiUrl)
        {
            Looper.PrepareMainLooper();
            var looper = Looper.MainLooper;
            if (!string.IsNullOrEmpty(webApiUrl))
                DralaTec.Configs.AppConfig.WebAPIUrl = webApiUrl.EndsWith("/") ? webApiUrl : webApiUrl + "/";

            // The app's files folder (its documents folder) exists on a device before the app runs.
            Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments, System.Environment.SpecialFolderOption.DoNotVerify));

            var type = FindLauncherActivity();
            var instrumentation = new Instrumentation();
            int intentsBefore = ActivityManager.StartedIntents.Count;
            Activity activity = null;
            Exception failure = null;
            looper.Run(() =>
            {
                try
                {
                    activity = (Activity)Activator.CreateInstance(type);
                    instrumentation.CallActivityOnCreate(activity, null);
                    instrumentation.CallActivityOnStart(activity);
                    instrumentation.CallActivityOnResume(activity);
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
            });
            if (failure != null)
                throw new InvalidOperationException("The app did not start: " + failure.Message, failure);
            var screen = new Screen(activity, looper, intentsBefore);
            screen.Settle();
            return screen;
        }

        /// <summary>The activity class marked [Activity(MainLauncher = true)] in the app's assemblies.</summary>
        public static Type FindLauncherActivity()
        {
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                if (!ReferencesAndroid(file)) continue;
                Assembly asm;
                // In the load context the host itself runs in (a test may give each start of the app its own).
                try { asm = AssemblyLoadContext.GetLoadContext(typeof(Screen).Assembly).LoadFromAssemblyName(AssemblyName.GetAssemblyName(file)); }
                catch (Exception) { continue; }
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                var launcher = types.FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t)
                    && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                if (launcher != null)
                    return launcher;
            }
            throw new InvalidOperationException("No [Activity(MainLauncher = true)] found beside " + AppContext.BaseDirectory);
        }

        static bool ReferencesAndroid(string file)
        {
            try
            {
                using (var stream = File.OpenRead(file))
                using (var pe = new PEReader(stream))
                {
                    if (!pe.HasMetadata) return false;
                    var md = pe.GetMetadataReader();
                    return md.AssemblyReferences.Any(h => md.GetString(md.GetAssemblyReference(h).Name) == "Mono.Android");
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Errors that escaped the main thread's work (each would have ended the app on a device).</summary>
        public IReadOnlyList<Exception> Errors => looper.UncaughtExceptions;

        /// <summary>The dialogs now open, newest last.</summary>
        public IReadOnlyList<PopupManager.Popup> Popups => PopupManager.Shown;

        /// <summary>The addresses the app handed to the system to open (e.g. an update download).</summary>
        public IReadOnlyList<string> OpenedUrls => ActivityManager.StartedIntents.Skip(intentsAtLaunch).Select(i => i.DataString).Where(s => s != null).ToList();

        /// <summary>The page the user looks at: the top modal or main page, through its containers.</summary>
        public Page CurrentPage
        {
            get
            {
                var page = RootPage;
                while (true)
                {
                    switch (page)
                    {
                        case FlyoutPage flyout:
                            page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                            continue;
                        case IPageContainer<Page> container when container.CurrentPage != null:
                            page = container.CurrentPage;
                            continue;
                        default:
                            return page;
                    }
                }
            }
        }

        static Page RootPage
        {
            get
            {
                var app = Application.Current;
                if (app == null) return null;
                var modals = app.NavigationProxy.ModalStack;
                return modals.Count > 0 ? modals[modals.Count - 1] : app.MainPage;
            }
        }

        /// <summary>What is on the screen now, numbered as Tap and Type count.</summary>
        public IReadOnlyList<Item> Items
        {
            get
            {
                Build();
                return items.ToArray();
            }
        }

        /// <summary>
        /// Runs the main thread until the app settles: no work for the quiet period and no
        /// asynchronous handler still running (unless it waits for a dialog), or until the cap.
        /// Returns false when the cap was reached.
        /// </summary>
        public bool Settle(TimeSpan? cap = null)
        {
            var sw = Stopwatch.StartNew();
            var limit = cap ?? Cap;
            for (int round = 0; ; round++)
            {
                var left = limit - sw.Elapsed;
                if (left <= TimeSpan.Zero)
                    return false;
                if (!looper.RunUntilIdle(Quiet, left, () => looper.OutstandingOperations <= 0 || PopupManager.Shown.Count > 0))
                    return false;
                if (round >= 3 || !ShowRows())
                    return true;
            }
        }

        /// <summary>Settles, then keeps the app running until the screen shows the text (ignoring case).</summary>
        public bool WaitFor(string text, TimeSpan timeout)
        {
            var sw = Stopwatch.StartNew();
            while (true)
            {
                var left = timeout - sw.Elapsed;
                Settle(left < Cap ? left : Cap);
                if (Render().IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                    return true;
                if (sw.Elapsed >= timeout)
                    return false;
                looper.RunOnce(TimeSpan.FromMilliseconds(100));
            }
        }

        /// <summary>Lines about what the app handed to the system since the last call (URLs opened).</summary>
        public IReadOnlyList<string> TakeNotices()
        {
            var intents = ActivityManager.StartedIntents;
            var notices = intents.Skip(intentsSeen).Select(i => "(the system opens " + (i.DataString ?? i.Action) + ")").ToList();
            intentsSeen = intents.Count;
            return notices;
        }

        /// <summary>The screen as text: the page's title, its numbered items, then any open dialog.</summary>
        public string Render()
        {
            Build();
            var sb = new StringBuilder();
            sb.AppendLine(header);
            foreach (var item in items)
                sb.AppendLine(item.Number.ToString().PadLeft(3) + "  " + item);
            foreach (var popup in PopupManager.Shown)
            {
                sb.AppendLine("-- " + (popup.IsActionSheet ? "choose" : "alert") + (string.IsNullOrEmpty(popup.Title) ? "" : ": " + popup.Title) + " --");
                if (!string.IsNullOrEmpty(popup.Message))
                    foreach (var line in popup.Message.Replace("\r", "").Split('\n'))
                        sb.AppendLine("   " + line);
                sb.AppendLine("   " + string.Join("  ", popup.Buttons.Select(b => "[" + b + "]")) + "   (answer BUTTON)");
            }
            return sb.ToString();
        }

        /// <summary>Taps item n (1-based), as a finger on it would.</summary>
        public void Tap(int n)
        {
            var item = Get(n);
            if (PopupManager.Shown.Count > 0)
                throw new InvalidOperationException("A dialog is open: answer it, or press back.");
            if (item.TapAction == null)
                throw new InvalidOperationException(n + " cannot be tapped" + (item.TypeAction != null ? ": type into it." : "."));
            looper.Run(item.TapAction);
            Settle();
        }

        /// <summary>Taps the first tappable item whose text contains this (ignoring case).</summary>
        public void Tap(string text) => Tap(Find(text, i => i.TapAction != null));

        /// <summary>Types the text into item n (an entry, editor, search bar, picker, date or time), replacing what it held.</summary>
        public void Type(int n, string text)
        {
            var item = Get(n);
            if (PopupManager.Shown.Count > 0)
                throw new InvalidOperationException("A dialog is open: answer it, or press back.");
            if (item.TypeAction == null)
                throw new InvalidOperationException(n + " takes no typing.");
            looper.Run(() => item.TypeAction(text ?? ""));
            Settle();
        }

        /// <summary>Types into the first item that takes typing whose text or placeholder contains the label.</summary>
        public void Type(string label, string text) => Type(Find(label, i => i.TypeAction != null), text);

        /// <summary>The back key: closes an open dialog, else goes to the page on top.</summary>
        public void Back()
        {
            looper.Run(() => Activity.OnBackPressed());
            Settle();
        }

        /// <summary>Taps the button of that text on the dialog on top.</summary>
        public void Answer(string button)
        {
            var shown = PopupManager.Shown;
            if (shown.Count == 0)
                throw new InvalidOperationException("No dialog is open.");
            var popup = shown[shown.Count - 1];
            Exception error = null;
            looper.Run(() =>
            {
                try { popup.Answer(button); }
                catch (ArgumentException ex) { error = ex; }
            });
            if (error != null)
                throw new InvalidOperationException(error.Message);
            Settle();
        }

        /// <summary>The user leaves the app: the activity pauses, and the app goes to sleep (saving its properties).</summary>
        public void Quit()
        {
            looper.Run(() => instrumentation.CallActivityOnPause(Activity));
            looper.RunUntilIdle(TimeSpan.FromMilliseconds(50), TimeSpan.FromSeconds(5));
        }

        /// <summary>True once the activity has finished (the back key on the first page).</summary>
        public bool IsFinished => Activity.IsFinishing;

        Item Get(int n)
        {
            Build();
            if (n < 1 || n > items.Count)
                throw new ArgumentOutOfRangeException(nameof(n), "There is no item " + n + " on the screen.");
            return items[n - 1];
        }

        int Find(string text, Func<Item, bool> usable)
        {
            Build();
            var found = items.FirstOrDefault(i => usable(i) && i.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
            if (found == null)
                throw new InvalidOperationException("Nothing on the screen matches \"" + text + "\".");
            return found.Number;
        }

        /// <summary>
        /// The rows now on screen (the first rows of each list) get ItemAppearing, those gone get
        /// ItemDisappearing, as a list on a device reports them. True when any did.
        /// </summary>
        bool ShowRows()
        {
            Build();
            var now = rows.GroupBy(r => r.list).SelectMany(g => g.Take(RowsOnScreen)).ToList();
            var gone = rowsShown.Where(r => !now.Contains(r)).ToList();
            var come = now.Where(r => !rowsShown.Contains(r)).ToList();
            rowsShown = now;
            if (gone.Count + come.Count == 0)
                return false;
            looper.Run(() =>
            {
                foreach (var r in gone) r.list.SendCellDisappearing(r.cell);
                foreach (var r in come) r.list.SendCellAppearing(r.cell);
            });
            return true;
        }

        // ---- building the numbered list ----

        void Build()
        {
            items.Clear();
            rows.Clear();
            var root = RootPage;
            var page = CurrentPage;
            if (page == null)
                header = "== (no page) ==";
            else
            {
                var title = Clean(page.Title);
                var name = page.GetType().Name;
                header = title.Length > 0 ? "== " + title + " ==  (" + name + ")" : "== " + name + " ==";
            }
            WalkPage(root);
            for (int i = 0; i < items.Count; i++)
                items[i].Number = i + 1;
        }

        void Add(string kind, string text, Element element, Action tap = null, Action<string> type = null)
        {
            items.Add(new Item(kind, text, element, tap, type));
        }

        void WalkPage(Page page)
        {
            if (page == null) return;
            AddToolbar(page);
            switch (page)
            {
                case FlyoutPage flyout:
                    if (flyout.IsPresented)
                    {
                        WalkPage(flyout.Flyout);
                        // A tap beside the open drawer closes it.
                        Add("menu", "close the side menu", flyout, () => flyout.IsPresented = false);
                    }
                    else
                    {
                        if (flyout.IsGestureEnabled && flyout.Flyout != null)
                            Add("menu", "open the side menu", flyout, () => flyout.IsPresented = true);
                        WalkPage(flyout.Detail);
                    }
                    return;
                case TabbedPage tabs:
                    foreach (var child in tabs.Children)
                    {
                        var tab = child;
                        Add("tab", Clean(tab.Title) + (tab == tabs.CurrentPage ? " (current)" : ""), tabs, () => tabs.CurrentPage = tab);
                    }
                    WalkPage(tabs.CurrentPage);
                    return;
                case CarouselPage carousel:
                    var pages = carousel.Children;
                    int at = carousel.CurrentPage == null ? -1 : pages.IndexOf(carousel.CurrentPage);
                    WalkPage(carousel.CurrentPage);
                    if (pages.Count > 1)
                    {
                        Add("text", "page " + (at + 1) + " of " + pages.Count, carousel);
                        if (at > 0)
                            Add("swipe", "to the previous page", carousel, () => carousel.CurrentPage = pages[at - 1]);
                        if (at < pages.Count - 1)
                            Add("swipe", "to the next page", carousel, () => carousel.CurrentPage = pages[at + 1]);
                    }
                    return;
                case IPageContainer<Page> container:
                    WalkPage(container.CurrentPage);
                    return;
                case ContentPage content:
                    Walk(content.Content, false);
                    return;
                default:
                    foreach (var child in Children(page))
                        Walk(child, false);
                    return;
            }
        }

        void AddToolbar(Page page)
        {
            foreach (var tool in page.ToolbarItems)
            {
                var t = tool;
                if (t.IsEnabled)
                    Add("toolbar", Clean(t.Text), t, () => ((IMenuItemController)t).Activate());
                else
                    Add("toolbar", Clean(t.Text) + " (disabled)", t);
            }
        }

        static IEnumerable<Element> Children(Element e) => ((IElementController)e).LogicalChildren.ToList();

        /// <summary>A view takes touches only while it and every layout around it are enabled: a disabled layout keeps them from its children.</summary>
        static bool Enabled(VisualElement view)
        {
            for (Element e = view; e != null; e = e.Parent)
                if (e is VisualElement v && !v.IsEnabled) return false;
            return true;
        }

        void Walk(Element e, bool interactiveOnly)
        {
            if (e == null) return;
            if (e is VisualElement visual && !visual.IsVisible) return;
            switch (e)
            {
                case ListView list:
                    WalkList(list);
                    return;
                case InputView input when input is Entry || input is Editor || input is SearchBar:
                    AddInput(input);
                    return;
                case Button button:
                    var text = Clean(button.UpdateFormsText(button.Text, button.TextTransform));
                    if (text.Length == 0) text = "(" + button.GetType().Name + ")";
                    if (Enabled(button))
                        Add("button", text, button, () => Click(button));
                    else
                        Add("button", text + " (disabled)", button);
                    return;
                case Picker picker:
                    AddPicker(picker);
                    return;
                case DatePicker date:
                    Add("date", date.Date.ToString(string.IsNullOrEmpty(date.Format) ? "d" : date.Format), date, null,
                        s => WithFocus(date, () => date.Date = ParseDate(s)));
                    return;
                case TimePicker time:
                    Add("time", DateTime.Today.Add(time.Time).ToString(string.IsNullOrEmpty(time.Format) ? "t" : time.Format), time, null,
                        s => WithFocus(time, () => time.Time = TimeSpan.Parse(s, CultureInfo.CurrentCulture)));
                    return;
                case Switch toggle:
                    Add("switch", toggle.IsToggled ? "on" : "off", toggle, Enabled(toggle) ? () => toggle.IsToggled = !toggle.IsToggled : (Action)null);
                    return;
                case CheckBox check:
                    Add("check", check.IsChecked ? "checked" : "unchecked", check, Enabled(check) ? () => check.IsChecked = !check.IsChecked : (Action)null);
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning) Add("busy", "working...", indicator);
                    return;
                case ProgressBar progress:
                    Add("progress", progress.Progress.ToString("P0", CultureInfo.InvariantCulture), progress);
                    return;
            }
            // A custom spinner (a view with a bool IsRunning) shows only while it runs.
            var running = e.GetType().GetProperty("IsRunning", typeof(bool));
            if (running != null && e is View)
            {
                if ((bool)running.GetValue(e)) Add("busy", "working...", e);
                return;
            }
            if (e is View view)
            {
                var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                if (taps.Count > 0)
                {
                    var text = string.Join(" | ", TextsUnder(view));
                    if (text.Length == 0) text = "(" + view.GetType().Name + ")";
                    if (Enabled(view))
                        Add("tap", text, view, () => { foreach (var t in taps) t.SendTapped(view); });
                    else
                        Add("tap", text + " (disabled)", view);
                    interactiveOnly = true;
                }
            }
            if (e is Label label)
            {
                if (!interactiveOnly)
                {
                    var text = LabelText(label);
                    if (text.Length > 0 && !IsIcon(text)) Add("text", text, label);
                }
                return;
            }
            foreach (var child in Children(e))
                Walk(child, interactiveOnly);
        }

        void WalkList(ListView list)
        {
            WalkHeaderFooter(list.Header);
            var templated = list.TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                var groups = (ITemplatedItemsList<Cell>)templated;
                for (int g = 0; g < groups.Count; g++)
                {
                    var group = groups.GetGroup(g);
                    var head = group.HeaderContent;
                    if (head != null)
                    {
                        var text = string.Join(" | ", CellTexts(head));
                        if (text.Length > 0) Add("text", text, head);
                    }
                    for (int i = 0; i < group.Count; i++)
                        AddRow(list, group[i], g, i);
                }
            }
            else
            {
                for (int i = 0; i < templated.Count; i++)
                    AddRow(list, templated[i], -1, i);
            }
            WalkHeaderFooter(list.Footer);
            if (list.IsRefreshing)
                Add("busy", "refreshing...", list);
            // Pulling the list down, as the finger does where pull to refresh is on.
            else if (list.IsPullToRefreshEnabled && Enabled(list))
                Add("pull", "to refresh", list, () => ((IListViewController)list).SendRefreshing());
        }

        void WalkHeaderFooter(object content)
        {
            if (content is View view)
                Walk(view, false);
            else if (content != null && Clean(content.ToString()).Length > 0)
                Add("text", Clean(content.ToString()), null);
        }

        void AddRow(ListView list, Cell cell, int group, int index)
        {
            if (cell is ViewCell viewCell && (viewCell.View == null || !viewCell.View.IsVisible))
                return;
            rows.Add((list, cell));
            var text = string.Join(" | ", CellTexts(cell));
            if (text.Length == 0) text = "(row " + (index + 1) + ")";
            Action tap = null;
            // A tap gesture on the row's own view takes the touch, so the list never sees it.
            var own = (cell as ViewCell)?.View.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            if (own?.Count > 0)
            {
                var view = ((ViewCell)cell).View;
                if (Enabled(view))
                    tap = () => { foreach (var t in own) t.SendTapped(view); };
            }
            else if (cell.IsEnabled && Enabled(list))
                tap = group < 0 ? (Action)(() => list.NotifyRowTapped(index, cell)) : () => list.NotifyRowTapped(group, index, cell);
            Add("row", tap != null ? text : text + " (disabled)", cell, tap);
            switch (cell)
            {
                case ViewCell vc:
                    if (own?.Count > 0)
                        foreach (var child in Children(vc.View))
                            Walk(child, true);
                    else
                        Walk(vc.View, true);
                    break;
                case EntryCell ec:
                    Add("entry", ec.Text?.Length > 0 ? "\"" + ec.Text + "\"" : "(" + Clean(ec.Placeholder) + ")", ec, null, s => { ec.Text = s; ec.SendCompleted(); });
                    break;
                case SwitchCell sc:
                    Add("switch", sc.On ? "on" : "off", sc, () => sc.On = !sc.On);
                    break;
            }
        }

        static IEnumerable<string> CellTexts(Cell cell)
        {
            switch (cell)
            {
                case TextCell tc:
                    return new[] { Clean(tc.Text), Clean(tc.Detail) }.Where(s => s.Length > 0);
                case SwitchCell sc:
                    return new[] { Clean(sc.Text) }.Where(s => s.Length > 0);
                case EntryCell ec:
                    return new[] { Clean(ec.Label) }.Where(s => s.Length > 0);
                case ViewCell vc:
                    return TextsUnder(vc.View);
                default:
                    return Enumerable.Empty<string>();
            }
        }

        /// <summary>The texts a person reads inside a view: its visible labels and button texts.</summary>
        static List<string> TextsUnder(Element e)
        {
            var texts = new List<string>();
            void Collect(Element x)
            {
                if (x == null) return;
                if (x is VisualElement v && !v.IsVisible) return;
                if (x is Label l)
                {
                    var t = LabelText(l);
                    if (t.Length > 0) texts.Add(t);
                    return;
                }
                if (x is Button b)
                {
                    var t = Clean(b.Text);
                    if (t.Length > 0) texts.Add(t);
                    return;
                }
                if (x is InputView input)
                {
                    var t = Clean(input.Text);
                    if (t.Length > 0) texts.Add(t);
                    return;
                }
                foreach (var c in Children(x))
                    Collect(c);
            }
            Collect(e);
            if (texts.Any(t => !IsIcon(t)))
                texts.RemoveAll(IsIcon);
            return texts;
        }

        void AddInput(InputView input)
        {
            string kind = input is Editor ? "editor" : input is SearchBar ? "search" : "entry";
            string shown;
            if (!string.IsNullOrEmpty(input.Text))
                shown = "\"" + (input is Entry entry && entry.IsPassword ? new string('*', input.Text.Length) : input.Text) + "\"";
            else
                shown = "(" + (Clean(input.Placeholder).Length > 0 ? Clean(input.Placeholder) : "empty") + ")";
            if (!Enabled(input) || input.IsReadOnly)
            {
                Add(kind, shown + (Enabled(input) ? " (read-only)" : " (disabled)"), input);
                return;
            }
            Add(kind, shown, input, null, s => TypeInto(input, s));
        }

        void AddPicker(Picker picker)
        {
            var options = picker.Items.ToList();
            var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < options.Count ? options[picker.SelectedIndex] : null;
            var title = Clean(picker.Title);
            var text = (title.Length > 0 ? title + ": " : "") + (selected ?? "(none)") + "   options: " + string.Join(" | ", options);
            if (!Enabled(picker))
            {
                Add("picker", text + " (disabled)", picker);
                return;
            }
            Add("picker", text, picker, null, s => WithFocus(picker, () =>
            {
                int index = options.FindIndex(o => o == s);
                if (index < 0) index = options.FindIndex(o => string.Equals(o, s, StringComparison.OrdinalIgnoreCase));
                if (index < 0 && int.TryParse(s, out int number) && number >= 1 && number <= options.Count) index = number - 1;
                if (index < 0) throw new ArgumentException("The picker has no option \"" + s + "\".");
                picker.SelectedIndex = index;
            }));
        }

        // ---- acting ----

        static void Click(Button button)
        {
            var controller = (IButtonController)button;
            controller.SendPressed();
            controller.SendReleased();
            controller.SendClicked();
        }

        /// <summary>Focus, the keyboard's text, the keyboard's done key, focus leaves.</summary>
        static void TypeInto(InputView input, string text)
        {
            WithFocus(input, () =>
            {
                if (input.MaxLength >= 0 && text.Length > input.MaxLength)
                    text = text.Substring(0, input.MaxLength);
                input.Text = text;
                if (input is Entry entry)
                    entry.SendCompleted();
                else if (input is SearchBar search)
                    ((ISearchBarController)search).OnSearchButtonPressed();
            });
            if (input is Editor editor)
                editor.SendCompleted();
        }

        static void WithFocus(VisualElement element, Action action)
        {
            SetFocus(element, true);
            try
            {
                action();
            }
            finally
            {
                SetFocus(element, false);
            }
        }

        static void SetFocus(VisualElement element, bool focused)
        {
            if (IsFocusedKey != null && element.IsFocused != focused)
                ((IVisualElementController)element).SetValueFromRenderer(IsFocusedKey, focused);
        }

        static DateTime ParseDate(string s)
        {
            if (DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out var date))
                return date;
            return DateTime.Parse(s, CultureInfo.InvariantCulture);
        }

        // ---- text ----

        static string LabelText(Label label)
        {
            var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
            return Clean(text);
        }

        static bool IsIcon(string text) => text.StartsWith("(icon");

        /// <summary>
        /// The text in one line. Icon-font glyphs (private-use characters) show as nothing, or as
        /// "(icon XXXX)" with their code points when they are all there is.
        /// </summary>
        static string Clean(string text)
        {
            if (string.IsNullOrEmpty(text)) return "";
            var sb = new StringBuilder(text.Length);
            var icons = new List<string>();
            foreach (var ch in text)
            {
                if (ch >= '\uE000' && ch <= '\uF8FF') { icons.Add(((int)ch).ToString("x4")); continue; }
                sb.Append(ch);
            }
            var clean = Regex.Replace(sb.ToString(), @"\s+", " ").Trim();
            return clean.Length == 0 && icons.Count > 0 ? "(icon " + string.Join(" ", icons) + ")" : clean;
        }

        /// <summary>One thing on the screen.</summary>
        public sealed class Item
        {
            internal Item(string kind, string text, Element element, Action tap, Action<string> type)
            {
                Kind = kind;
                Text = text;
                Element = element;
                TapAction = tap;
                TypeAction = type;
            }

            /// <summary>1-based, as Tap and Type count.</summary>
            public int Number { get; internal set; }

            /// <summary>text, entry, editor, search, button, tap, row, pull, picker, date, time, switch, check, busy, progress, tab, swipe, menu or toolbar.</summary>
            public string Kind { get; }

            public string Text { get; }

            /// <summary>The element behind the item (a view, a cell or a page).</summary>
            public Element Element { get; }

            public bool CanTap => TapAction != null;

            public bool CanType => TypeAction != null;

            internal Action TapAction { get; }

            internal Action<string> TypeAction { get; }

            public override string ToString() => Kind == "text" ? Text : "[" + Kind + "] " + Text;
        }
    }
}
