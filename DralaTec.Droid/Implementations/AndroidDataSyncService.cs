/*
 * Runs outbox synchronisation as an Android service that a repeating AlarmManager alarm starts.
 * StartDataSyncService schedules the alarm with a PendingIntent aimed at the service's intent
 * action, and each delivery reaches OnStartCommand. OnStartCommand calls DoWork, which runs
 * SyncRecordManager.SyncOutboxRecords on a background task. The static sync lock and
 * serviceRunning flag are shared by every instance, so overlapping ticks do not run two syncs at
 * once. StopDataSyncService cancels the alarm by rebuilding an equal PendingIntent.
 */
using Android.App;
using Android.Content;
using Android.OS;
using DralaTec.Common;
using DralaTec.Interfaces;
using System.Threading.Tasks;
using Java.Util;

[assembly: Xamarin.Forms.Dependency(typeof(DralaTec.Droid.Implementations.AndroidDataSyncService))]

namespace DralaTec.Droid.Implementations
{
    [Service]
    [IntentFilter(new string[] { "com.ixterio.simplicity.datasyncservice" })]
    public class AndroidDataSyncService : Service, IDataSyncService
    {
        // Static, so every service instance the platform creates shares one lock.
        public static object sync = new object();
        private DataSyncServiceBinder binder;


        public static bool serviceRunning = false;
        public void DoWork()
        {
            // The flag is checked outside the lock. A tick that arrives before the task has set
            // the flag can still queue a second task, and the lock then runs the two one after the
            // other.
            if (serviceRunning) return;

            Task.Factory.StartNew(() =>
            {
                lock (sync)
                {
                    serviceRunning = true;
                    try
                    {
                        SyncRecordManager.SyncOutboxRecords();
                    }
                    finally
                    {
                        // Reset in finally, so an exception from the sync does not leave the flag
                        // set and block every later tick.
                        serviceRunning = false;
                    }
                }
            });
        }

        public override IBinder OnBind(Intent intent)
        {
            binder = new DataSyncServiceBinder(this);
            return binder;
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // Each alarm tick starts the service, and each start runs one sync.
            DoWork();
            // With NotSticky the system does not restart a killed service by itself; the next
            // alarm starts it again.
            return StartCommandResult.NotSticky;
        }

        public void StartDataSyncService(Context context)
        {
            // Calendar.Instance holds the current time. Only hour, minute and second are reset
            // below, which keeps today's date.
            var calendar = Calendar.Instance;
            calendar.Set(CalendarField.HourOfDay, 00); // 12am
            calendar.Set(CalendarField.Minute, 00);
            calendar.Set(CalendarField.Second, 00);

            var intent = new Intent("com.ixterio.simplicity.datasyncservice");
            var pendingIntent = PendingIntent.GetService(context, 0, intent, 0);
            var alarmManager = (AlarmManager)context.GetSystemService(Context.AlarmService);
            // The first trigger is today's midnight, which is already past, so it fires right away
            // and then repeats every 5000 ms.
            alarmManager.SetRepeating(AlarmType.RtcWakeup, calendar.TimeInMillis, 5000, pendingIntent);
        }

        public void StopDataSyncService(Context context)
        {
            var alarmManager = (AlarmManager)context.GetSystemService(Context.AlarmService);
            var intent = new Intent("com.ixterio.simplicity.datasyncservice");
            // Cancel finds the alarm by an equal intent action and request code 0, so these must
            // match the values used in StartDataSyncService.
            var pendingIntent = PendingIntent.GetService(context, 0, intent, 0);
            alarmManager.Cancel(pendingIntent);
        }

        // The parameterless overloads use MainActivity.Main as the context.
        public void StartDataSyncService()
        {
            StartDataSyncService(MainActivity.Main);
        }

        public void StopDataSyncService()
        {
            StopDataSyncService(MainActivity.Main);
        }
    }
}
