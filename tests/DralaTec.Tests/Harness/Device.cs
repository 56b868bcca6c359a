using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Xunit.Sdk;

namespace DralaTec.Tests.Harness
{
    /// <summary>
    /// A phone with the app installed, used as a person would through AndroidHost's Screen: its
    /// own HOME (the app's database, files and saved properties), picture folder
    /// (DRALATEC_PICTURES) and position (DRALATEC_LOCATION). Each Start is a new app process: the app's assemblies load afresh into
    /// their own load context, so no static state survives a Stop, as none survives on a device.
    /// Call every member on the test's thread: it is the app's main thread.
    /// </summary>
    public sealed class Device : IDisposable
    {
        dynamic screen;
        AssemblyLoadContext process;
        AssemblyLoadContext.ContextualReflectionScope reflectionScope;

        public Device()
        {
            Home = Path.Combine(Path.GetTempPath(), "dralatec-device-" + Guid.NewGuid().ToString("N"));
            Pictures = Path.Combine(Home, "Pictures");
            Directory.CreateDirectory(Pictures);
        }

        public string Home { get; }

        /// <summary>The gallery and camera stand-in's folder: picks come from its image files.</summary>
        public string Pictures { get; }

        /// <summary>The device's position as "LATITUDE,LONGITUDE" (DRALATEC_LOCATION) from the next Start; null: location is off.</summary>
        public string Location { get; set; }

        /// <summary>Starts the app (the launcher activity) with AppConfig.WebAPIUrl set to the address, and waits until it settles.</summary>
        public void Start(string webApiUrl)
        {
            if (screen != null) throw new InvalidOperationException("The app is running: Stop it first.");
            Environment.SetEnvironmentVariable("HOME", Home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            Environment.SetEnvironmentVariable("DRALATEC_PICTURES", Pictures);
            Environment.SetEnvironmentVariable("DRALATEC_LOCATION", Location);
            process = new AppProcess();
            reflectionScope = process.EnterContextualReflection();
            var host = process.LoadFromAssemblyName(new AssemblyName("AndroidHost"));
            try
            {
                screen = host.GetType("AndroidHost.Screen").GetMethod("Launch").Invoke(null, new object[] { webApiUrl });
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// The user leaves the app (it pauses and saves its properties), and its process ends.
        /// Fails the test if an exception escaped the app's main thread meanwhile (on a device it
        /// would have ended the app).
        /// </summary>
        public void Stop()
        {
            if (screen == null) return;
            screen.Quit();
            var errors = Errors;
            screen = null;
            reflectionScope.Dispose();
            process = null;
            if (errors.Count > 0)
                throw new XunitException("The app crashed:\n" + string.Join("\n", errors));
        }

        /// <summary>The screen as the host's text screen shows it: title, numbered items, open dialogs.</summary>
        public string Screen => (string)screen.Render();

        public bool Shows(string text) => Screen.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;

        /// <summary>Keeps the app running until the screen shows the text; fails the test with the screen otherwise.</summary>
        public void WaitFor(string text, int seconds = 30)
        {
            if (!(bool)screen.WaitFor(text, TimeSpan.FromSeconds(seconds)))
                throw new XunitException($"The screen did not show \"{text}\" within {seconds} s:\n{Screen}");
        }

        /// <summary>Keeps the app (its main thread) running until the condition holds; fails the test after the timeout.</summary>
        public void RunUntil(Func<bool> condition, string what, int seconds = 30)
        {
            var main = MainLooper;
            var sw = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.Elapsed > TimeSpan.FromSeconds(seconds))
                    throw new XunitException($"Not within {seconds} s: {what}\n{Screen}");
                main.RunOnce(TimeSpan.FromMilliseconds(100));
            }
        }

        /// <summary>Keeps the app running for that long.</summary>
        public void Run(int seconds)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            RunUntil(() => DateTime.UtcNow >= until, "", seconds + 5);
        }

        /// <summary>A file in the app's private data folder (where it keeps its database), or null.</summary>
        public string ReadDataFile(string name)
        {
            var path = Path.Combine(Home, ".config", name);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        /// <summary>Keeps the app running until the main thread is quiet.</summary>
        public void Settle() => screen.Settle();

        /// <summary>
        /// Taps the first tappable item (button, row, tappable label) whose text contains this. Waits
        /// for the text first: work the app starts on a background thread (as the hierarchy picker
        /// does when it opens a node) can still be filling the screen after it settles.
        /// </summary>
        public void Tap(string text)
        {
            if (!Shows(text)) WaitFor(text);
            screen.Tap(text);
        }

        /// <summary>Taps the n-th (1-based) tappable item whose text is exactly this.</summary>
        public void TapNth(string text, int n)
        {
            var found = Items.Where(i => i.Text == text && i.Kind != "text").ToList();
            if (found.Count < n) throw new XunitException($"There is no tappable \"{text}\" {n} on the screen:\n{Screen}");
            screen.Tap(found[n - 1].Number);
        }

        /// <summary>Types into the first entry, editor or search bar whose text or placeholder contains the label.</summary>
        public void Type(string label, string text) => screen.Type(label, text);

        /// <summary>Types into the n-th (1-based) input of that kind: "entry", "editor" or "search".</summary>
        public void TypeInto(string kind, int n, string text)
        {
            var inputs = Items.Where(i => i.Kind == kind).ToList();
            if (inputs.Count < n) throw new XunitException($"There is no {kind} {n} on the screen:\n{Screen}");
            screen.Type(inputs[n - 1].Number, text);
        }

        /// <summary>On the login page: types the user name and password into its two entries and taps Login.</summary>
        public void SignIn(string login, string password = "Passw0rd")
        {
            TypeInto("entry", 1, login);
            TypeInto("entry", 2, password);
            Tap("Login");
        }

        /// <summary>Taps a dialog's button.</summary>
        public void Answer(string button) => screen.Answer(button);

        /// <summary>The back key.</summary>
        public void Back() => screen.Back();

        /// <summary>Empties the first search bar with its clear (x) button.</summary>
        public void ClearSearch()
        {
            dynamic bar = Elements().First(e => e.GetType().Name == "ExtendedSearchBar" || e.GetType().Name == "SearchBar");
            OnMainThread(() => bar.Text = "");
            Settle();
        }

        /// <summary>The texts of the list rows on the screen.</summary>
        public IReadOnlyList<string> Rows => Items.Where(i => i.Kind == "row").Select(i => i.Text).ToList();

        /// <summary>Pulls a list down to refresh it: the screen's n-th (1-based) pull item.</summary>
        public void PullToRefresh(int n = 1) => TapNth("to refresh", n);

        /// <summary>The items on the screen: Number, Kind ("text", "entry", "button", "row", "tap", ...) and Text.</summary>
        public IReadOnlyList<(int Number, string Kind, string Text)> Items
        {
            get
            {
                var list = new List<(int, string, string)>();
                foreach (var item in screen.Items)
                    list.Add(((int)item.Number, (string)item.Kind, (string)item.Text));
                return list;
            }
        }

        /// <summary>Uncaught exceptions on the app's main thread (each would have ended the app on a device).</summary>
        public IReadOnlyList<Exception> Errors => ((IEnumerable<Exception>)screen.Errors).ToList();

        /// <summary>Calls a static method of the running app (type by full name), on its main thread.</summary>
        public object Call(string typeName, string method, params object[] args)
        {
            var type = process.Assemblies.Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null)
                ?? throw new ArgumentException("No type " + typeName + " in the app.");
            object result = null;
            OnMainThread(() => result = type.GetMethod(method).Invoke(null, args));
            return result;
        }

        /// <summary>The page on top and every element in it.</summary>
        IEnumerable<dynamic> Elements()
        {
            var stack = new Stack<object>();
            stack.Push((object)screen.CurrentPage);
            while (stack.Count > 0)
            {
                var e = stack.Pop();
                if (e == null) continue;
                yield return e;
                var controller = e.GetType().GetInterface("Xamarin.Forms.IElementController");
                foreach (var child in ((IEnumerable<object>)controller.GetProperty("LogicalChildren").GetValue(e)).Reverse())
                    stack.Push(child);
            }
        }

        dynamic MainLooper => process.Assemblies.First(a => a.GetName().Name == "Mono.Android").GetType("Android.OS.Looper").GetProperty("MainLooper").GetValue(null);

        /// <summary>Runs the action on the app's main thread; what it throws is thrown here.</summary>
        void OnMainThread(Action action)
        {
            Exception error = null;
            MainLooper.Run((Action)(() =>
            {
                try { action(); }
                catch (Exception e) { error = e is TargetInvocationException t ? t.InnerException : e; }
            }));
            if (error != null) throw error;
        }

        public void Dispose()
        {
            Stop();
            try
            {
                Directory.Delete(Home, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// The app's process: its assemblies (and the stand-ins') load here from the test's output,
        /// the framework's are shared.
        /// </summary>
        sealed class AppProcess : AssemblyLoadContext
        {
            static readonly AssemblyDependencyResolver Resolver = new AssemblyDependencyResolver(typeof(Device).Assembly.Location);
            static readonly string Tests = typeof(Device).Assembly.GetName().Name;

            public AppProcess() : base("app " + Guid.NewGuid().ToString("N"))
            {
            }

            protected override Assembly Load(AssemblyName name)
            {
                if (name.Name == Tests || name.Name.StartsWith("xunit", StringComparison.Ordinal)) return null;
                var path = Resolver.ResolveAssemblyToPath(name);
                return path == null ? null : LoadFromAssemblyPath(path);
            }

            protected override IntPtr LoadUnmanagedDll(string name)
            {
                var path = Resolver.ResolveUnmanagedDllToPath(name);
                return path == null ? IntPtr.Zero : LoadUnmanagedDllFromPath(path);
            }
        }
    }
}
