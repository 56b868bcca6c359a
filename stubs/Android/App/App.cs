// Stands in for Android.App: the activity and service attributes, Activity with its lifecycle,
// Application, Service, PendingIntent and the AlarmManager that starts services on schedule, and
// the system side that starts activities and services (ActivityManager, Instrumentation).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }

    /// <summary>The app's process-wide context.</summary>
    public class Application : global::Android.Content.Context
    {
        static Application current;

        public Application()
        {
        }

        public static global::Android.Content.Context Context
        {
            get
            {
                if (current == null)
                    Interlocked.CompareExchange(ref current, new Application(), null);
                return current;
            }
        }
    }

    public class Activity : global::Android.Content.Context
    {
        public Activity()
        {
        }

        public virtual ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        /// <summary>The back key: by default the activity finishes.</summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void Finish()
        {
            IsFinishing = true;
        }

        internal void PerformCreate(Bundle bundle) => OnCreate(bundle);
        internal void PerformStart() => OnStart();
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
    }

    /// <summary>The system's calls into an activity's lifecycle, as android.app.Instrumentation makes them.</summary>
    public class Instrumentation : Java.Lang.Object
    {
        public void CallActivityOnCreate(Activity activity, Bundle icicle) => activity.PerformCreate(icicle);

        public void CallActivityOnStart(Activity activity) => activity.PerformStart();

        public void CallActivityOnResume(Activity activity) => activity.PerformResume();

        public void CallActivityOnPause(Activity activity) => activity.PerformPause();
    }

    /// <summary>
    /// The system's record of the intents the app handed over to start activities (such as a URL
    /// to open in the browser). No other app is installed here, so the intents are only kept.
    /// </summary>
    public static class ActivityManager
    {
        static readonly List<Intent> started = new List<Intent>();

        public static event Action<Intent> IntentStarted;

        public static IReadOnlyList<Intent> StartedIntents
        {
            get { lock (started) return started.ToArray(); }
        }

        internal static void Start(Intent intent)
        {
            if (intent == null) throw new ArgumentNullException(nameof(intent));
            lock (started) started.Add(intent);
            IntentStarted?.Invoke(intent);
        }
    }

    public enum StartCommandResult
    {
        Sticky = 1,
        NotSticky = 2,
        RedeliverIntent = 3
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2
    }

    public abstract class Service : global::Android.Content.Context
    {
        protected Service()
        {
        }

        public virtual void OnCreate()
        {
        }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            return StartCommandResult.Sticky;
        }

        public abstract IBinder OnBind(Intent intent);
    }

    /// <summary>
    /// Starts services for intents: the service class whose [IntentFilter] names the intent's
    /// action is created once, and each start calls its OnStartCommand, on the main thread.
    /// </summary>
    static class ServiceStarter
    {
        static readonly Dictionary<Type, Service> running = new Dictionary<Type, Service>();
        static int startId;

        internal static void Start(Intent intent)
        {
            var looper = Looper.MainLooper;
            if (looper == null) return;
            new Handler(looper).Post(() =>
            {
                var type = FindService(intent.Action);
                if (type == null) return;
                if (!running.TryGetValue(type, out var service))
                {
                    service = (Service)Activator.CreateInstance(type);
                    running[type] = service;
                    service.OnCreate();
                }
                service.OnStartCommand(intent, 0, ++startId);
            });
        }

        // The service type found for each action; the alarm starts the same service every interval.
        static readonly Dictionary<string, Type> serviceByAction = new Dictionary<string, Type>();

        static Type FindService(string action)
        {
            if (serviceByAction.TryGetValue(action, out var known)) return known;
            foreach (var asm in AssemblyLoadContext.GetLoadContext(typeof(Service).Assembly).Assemblies)
            {
                if (asm.IsDynamic || !asm.GetReferencedAssemblies().Any(n => n.Name == "Mono.Android"))
                    continue;
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                {
                    if (t.IsAbstract || !typeof(Service).IsAssignableFrom(t)) continue;
                    foreach (IntentFilterAttribute f in t.GetCustomAttributes(typeof(IntentFilterAttribute), false))
                        if (f.Actions != null && f.Actions.Contains(action))
                            return serviceByAction[action] = t;
                }
            }
            return null;
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 0x08000000
    }

    /// <summary>
    /// A token for starting a service later. The same action and request code give the same
    /// token, which is how a later Cancel finds the alarm.
    /// </summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        static readonly Dictionary<(string, string, int), PendingIntent> tokens = new Dictionary<(string, string, int), PendingIntent>();

        readonly Intent intent;

        PendingIntent(Intent intent)
        {
            this.intent = intent;
        }

        public static PendingIntent GetService(global::Android.Content.Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            var key = (intent.Action, intent.DataString, requestCode);
            lock (tokens)
            {
                if (!tokens.TryGetValue(key, out var token))
                    tokens[key] = token = new PendingIntent(intent);
                return token;
            }
        }

        internal void Send() => ServiceStarter.Start(intent);
    }

    public enum AlarmType
    {
        RtcWakeup = 0
    }

    /// <summary>Fires alarms on the wall clock; a due alarm sends its pending intent.</summary>
    public class AlarmManager : Java.Lang.Object
    {
        internal static readonly AlarmManager Instance = new AlarmManager();

        readonly Dictionary<PendingIntent, Timer> alarms = new Dictionary<PendingIntent, Timer>();

        AlarmManager()
        {
        }

        /// <summary>
        /// First at triggerAtMillis (Unix epoch ms; at once if that is past), then every
        /// intervalMillis. Replaces an alarm set earlier with the same pending intent.
        /// </summary>
        public void SetRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation)
        {
            if (operation == null) throw new ArgumentNullException(nameof(operation));
            long due = Math.Max(0, triggerAtMillis - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
            lock (alarms)
            {
                if (alarms.TryGetValue(operation, out var old))
                    old.Dispose();
                alarms[operation] = new Timer(_ => operation.Send(), null, due, Math.Max(1, intervalMillis));
            }
        }

        public void Cancel(PendingIntent operation)
        {
            lock (alarms)
            {
                if (operation != null && alarms.TryGetValue(operation, out var timer))
                {
                    timer.Dispose();
                    alarms.Remove(operation);
                }
            }
        }
    }
}
