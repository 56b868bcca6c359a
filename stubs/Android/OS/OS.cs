// Stands in for Android.OS: Bundle, IBinder/Binder, Environment, and the main thread's Looper and
// Handler (the one UI thread whose message queue runs posted work in order).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public interface IBinder
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
        public Binder()
        {
        }
    }

    public static class Environment
    {
        public static string DirectoryDownloads => "Download";

        /// <summary>The shared storage folder of this type: a folder of that name in the user's home.</summary>
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var root = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);
            return new Java.IO.File(System.IO.Path.Combine(root, type));
        }
    }

    /// <summary>Posts work to a looper's queue, as android.os.Handler does.</summary>
    public class Handler : Java.Lang.Object
    {
        readonly Looper looper;

        public Handler(Looper looper)
        {
            this.looper = looper ?? throw new ArgumentNullException(nameof(looper));
        }

        public Looper Looper => looper;

        public bool Post(Action action)
        {
            looper.Enqueue(action, 0, false);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            looper.Enqueue(action, Math.Max(0, delayMillis), false);
            return true;
        }
    }

    /// <summary>
    /// The main thread's message queue. Work posted from any thread runs on the main thread, one
    /// message at a time, in order of due time and then of posting. While a message runs, the
    /// thread's SynchronizationContext posts back into this queue, so an await on the main thread
    /// resumes on it, as on Android.
    /// On a device the system runs Loop() for ever; here the host (the launcher) drives the queue
    /// with RunOnce/RunUntilIdle so that it can read commands in between.
    /// </summary>
    public sealed class Looper
    {
        sealed class Message
        {
            public long Due;
            public long Seq;
            public Action Action;
            public bool IsFrame;
        }

        static Looper mainLooper;

        readonly object gate = new object();
        readonly List<Message> queue = new List<Message>();
        readonly List<Func<bool>> idleHandlers = new List<Func<bool>>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        readonly List<Exception> uncaught = new List<Exception>();
        MainThreadSynchronizationContext context;
        long seq;
        bool idleDone;
        volatile Thread thread;

        Looper()
        {
        }

        public static Looper MainLooper => mainLooper;

        /// <summary>
        /// Makes the calling thread the main thread. A later call (a new start of the app in the
        /// same process, as tests do) moves the main thread to the caller and starts afresh: queued
        /// work, idle handlers and the count of running operations are dropped.
        /// </summary>
        public static void PrepareMainLooper()
        {
            if (mainLooper == null)
                Interlocked.CompareExchange(ref mainLooper, new Looper(), null);
            var looper = mainLooper;
            lock (looper.gate)
            {
                looper.queue.Clear();
                looper.idleHandlers.Clear();
                looper.thread = Thread.CurrentThread;
                looper.idleDone = false;
                looper.context = new MainThreadSynchronizationContext(looper);
            }
        }

        public static Looper MyLooper() => mainLooper != null && mainLooper.IsCurrentThread ? mainLooper : null;

        public Thread Thread => thread;

        public bool IsCurrentThread => thread == Thread.CurrentThread;

        /// <summary>The SynchronizationContext that posts into this queue.</summary>
        public SynchronizationContext SynchronizationContext => context;

        /// <summary>
        /// Asynchronous operations (async void methods) started on the main thread that have not
        /// finished yet.
        /// </summary>
        public int OutstandingOperations => context.Outstanding;

        /// <summary>Exceptions that escaped a message; on a device each would have ended the app.</summary>
        public IReadOnlyList<Exception> UncaughtExceptions
        {
            get { lock (uncaught) return uncaught.ToArray(); }
        }

        /// <summary>True while a message (not an animation frame) is due now.</summary>
        public bool HasDueWork
        {
            get
            {
                lock (gate)
                {
                    var now = clock.ElapsedMilliseconds;
                    foreach (var m in queue)
                    {
                        if (m.Due > now) break;
                        if (!m.IsFrame) return true;
                    }
                    return false;
                }
            }
        }

        internal void Enqueue(Action action, long delayMillis, bool isFrame)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            lock (gate)
            {
                var m = new Message { Due = clock.ElapsedMilliseconds + delayMillis, Seq = seq++, Action = action, IsFrame = isFrame };
                int i = queue.Count;
                while (i > 0 && queue[i - 1].Due > m.Due) i--;
                queue.Insert(i, m);
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>
        /// Work the platform runs when the queue has nothing due (Android's IdleHandler). The
        /// handler returns true when it did something.
        /// </summary>
        internal void AddIdleHandler(Func<bool> handler)
        {
            lock (gate) idleHandlers.Add(handler);
        }

        /// <summary>Runs an action on the calling (main) thread inside the main thread's context.</summary>
        public void Run(Action action)
        {
            var previous = System.Threading.SynchronizationContext.Current;
            System.Threading.SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                action();
            }
            catch (Exception ex)
            {
                ReportUncaught(ex);
            }
            finally
            {
                System.Threading.SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        void ReportUncaught(Exception ex)
        {
            lock (uncaught) uncaught.Add(ex);
            Console.Error.WriteLine("FATAL EXCEPTION: main");
            Console.Error.WriteLine(ex);
        }

        /// <summary>
        /// Waits up to timeout for a message to fall due and runs it. Returns 0 when nothing ran,
        /// 1 when an animation frame ran, 2 when other work ran (a message or an idle handler that
        /// did something). Must be called on the main thread.
        /// </summary>
        public int RunOnce(TimeSpan timeout)
        {
            if (!IsCurrentThread)
                throw new InvalidOperationException("The main looper runs only on the main thread.");
            long deadline = clock.ElapsedMilliseconds + (long)Math.Max(0, timeout.TotalMilliseconds);
            while (true)
            {
                Message next = null;
                Func<bool>[] idle = null;
                lock (gate)
                {
                    long now = clock.ElapsedMilliseconds;
                    if (queue.Count > 0 && queue[0].Due <= now)
                    {
                        next = queue[0];
                        queue.RemoveAt(0);
                        if (!next.IsFrame) idleDone = false;
                    }
                    else if (!idleDone && idleHandlers.Count > 0)
                    {
                        idleDone = true;
                        idle = idleHandlers.ToArray();
                    }
                    else
                    {
                        long wait = deadline - now;
                        if (queue.Count > 0) wait = Math.Min(wait, queue[0].Due - now);
                        if (deadline - now <= 0) return 0;
                        Monitor.Wait(gate, (int)Math.Max(1, wait));
                        continue;
                    }
                }
                if (next != null)
                {
                    Run(next.Action);
                    return next.IsFrame ? 1 : 2;
                }
                bool did = false;
                foreach (var h in idle)
                    Run(() => did |= h());
                if (did) return 2;
            }
        }

        /// <summary>
        /// Runs the queue until no work has run for the quiet period and the given condition (if
        /// any) holds, or until the cap. Animation frames do not count as work. Returns true when
        /// it settled before the cap.
        /// </summary>
        public bool RunUntilIdle(TimeSpan quiet, TimeSpan cap, Func<bool> settled = null)
        {
            var sw = Stopwatch.StartNew();
            var lastWork = TimeSpan.Zero;
            while (sw.Elapsed < cap)
            {
                var left = quiet - (sw.Elapsed - lastWork);
                if (left <= TimeSpan.Zero)
                {
                    if (settled == null || settled())
                        return true;
                    left = TimeSpan.FromMilliseconds(50);
                }
                var capLeft = cap - sw.Elapsed;
                if (RunOnce(left < capLeft ? left : capLeft) == 2)
                    lastWork = sw.Elapsed;
            }
            return false;
        }

        sealed class MainThreadSynchronizationContext : System.Threading.SynchronizationContext
        {
            readonly Looper looper;
            int outstanding;

            public MainThreadSynchronizationContext(Looper looper)
            {
                this.looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state) => looper.Enqueue(() => d(state), 0, false);

            public override void Send(SendOrPostCallback d, object state)
            {
                if (looper.IsCurrentThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    Exception error = null;
                    looper.Enqueue(() =>
                    {
                        try { d(state); }
                        catch (Exception ex) { error = ex; }
                        finally { done.Set(); }
                    }, 0, false);
                    done.Wait();
                    if (error != null) throw error;
                }
            }

            public int Outstanding => Volatile.Read(ref outstanding);

            public override void OperationStarted() => Interlocked.Increment(ref outstanding);

            public override void OperationCompleted() => Interlocked.Decrement(ref outstanding);

            public override System.Threading.SynchronizationContext CreateCopy() => this;
        }
    }
}
