/*
 * Registered as the Xamarin.Forms dependency for IHardwareManager, it builds a device identifier
 * from telephony and settings values and passes orientation locking to the main activity. Every
 * member reaches the platform through MainActivity.Main, so that activity must exist before any
 * call.
 */
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.Provider;
using Android.Telephony;
using DralaTec.Droid;
using DralaTec.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(DralaTec.Droid.Implementations.AndroidHardware))]

namespace DralaTec.Droid.Implementations
{
    public class AndroidHardware : IHardwareManager
    {
        public string GetDeviceID()
        {
            // The ?? fallbacks turn each absent value into an empty string, so the joined ID never
            // contains the text of a null.
            TelephonyManager telephonyManager = (TelephonyManager)MainActivity.Main.GetSystemService(Context.TelephonyService);
            string deviceIMEI = telephonyManager.DeviceId ?? "";
            string deviceSimNo = telephonyManager.SimSerialNumber ?? "";
            string deviceAndroidID = Settings.Secure.GetString(MainActivity.Main.ContentResolver, Settings.Secure.AndroidId) ?? "";

            // Missing parts stay empty but keep their hyphens, e.g. "--abc" when only the Android
            // ID is present.
            return deviceIMEI + "-" + deviceSimNo + "-" + deviceAndroidID;
        }

        public void LockOrientation()
        {
            MainActivity.Main.LockOrientation();
        }

        public void UnLockOrientation()
        {
            MainActivity.Main.UnLockOrientation();
        }
    }
}
