using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace DralaTec.Droid
{
    [Activity(Label = "DralaTec", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// The running activity. Set first in OnCreate, because the App constructor can already
        /// reach it through the data sync service.
        /// </summary>
        public static MainActivity Main;

        protected override void OnCreate(Bundle bundle)
        {
            Main = this;
            base.OnCreate(bundle);

            global::Xamarin.Forms.Forms.Init(this, bundle);
            LoadApplication(new App());
        }

        public string GetCurrentAppVersion()
        {
            return PackageManager.GetPackageInfo(PackageName, 0).VersionName;
        }

        public string GetCurrentAppVersionNumber()
        {
            return PackageManager.GetPackageInfo(PackageName, 0).VersionCode.ToString();
        }

        /// <summary>
        /// Hands the URL to the system, which opens it in the browser and downloads the update.
        /// </summary>
        public void DownloadUpdate(string url)
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
            StartActivity(intent);
        }

        public void LockOrientation()
        {
            RequestedOrientation = ScreenOrientation.Locked;
        }

        public void UnLockOrientation()
        {
            RequestedOrientation = ScreenOrientation.Unspecified;
        }
    }
}
