// Stands in for Android.Content (Context, Intent, ContentResolver), Android.Content.PM
// (PackageManager reading the app's AndroidManifest.xml) and Android.Content.Res (AssetManager).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    /// <summary>
    /// What an app reaches of the system. Every context of the process shares the system's
    /// services, the package and its assets.
    /// </summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string AlarmService = "alarm";
        public const string ConnectivityService = "connectivity";
        public const string LocationService = "location";
        public const string TelephonyService = "phone";

        /// <summary>The system service of that name, or null for one this machine lacks.</summary>
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case AlarmService: return Android.App.AlarmManager.Instance;
                case ConnectivityService: return Android.Net.ConnectivityManager.Instance;
                case LocationService: return Android.Locations.LocationManager.Instance;
                case TelephonyService: return Android.Telephony.TelephonyManager.Instance;
                default: return null;
            }
        }

        public virtual ContentResolver ContentResolver => ContentResolver.Instance;

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public virtual AssetManager Assets => AssetManager.Instance;

        public virtual PackageManager PackageManager => PackageManager.Instance;

        public virtual string PackageName => PackageManager.Instance.Manifest.Package;

        /// <summary>Hands the intent to the system, which starts what answers it.</summary>
        public virtual void StartActivity(Intent intent)
        {
            // Unlike Android, nothing is launched here, and no ActivityNotFoundException comes
            // when no app can handle the intent.
            Android.App.ActivityManager.Start(intent);
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public string DataString => Data?.ToString();

        public override string ToString() => "Intent { act=" + Action + (Data != null ? " dat=" + Data : "") + " }";
    }

    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();

        ContentResolver()
        {
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
        Services = 4
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        Locked = 14
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }

        public string VersionName { get; internal set; }

        public int VersionCode { get; internal set; }

        /// <summary>
        /// This is only VersionCode. Android's LongVersionCode also puts any versionCodeMajor in
        /// the upper 32 bits.
        /// </summary>
        public long LongVersionCode => VersionCode;
    }

    /// <summary>
    /// Knows the one installed package: the app, as its AndroidManifest.xml (beside the app's
    /// assemblies) declares it.
    /// </summary>
    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }

        internal sealed class AppManifest
        {
            public string Package;
            public string VersionName;
            public int VersionCode;
        }

        AppManifest manifest;

        PackageManager()
        {
        }

        internal AppManifest Manifest => manifest ?? (manifest = ReadManifest());

        static AppManifest ReadManifest()
        {
            var path = FindManifest();
            if (path == null)
                throw new FileNotFoundException("AndroidManifest.xml not found beside the app's assemblies.");
            XNamespace android = "http://schemas.android.com/apk/res/android";
            var root = XDocument.Load(path).Root;
            int.TryParse((string)root.Attribute(android + "versionCode"), out int code);
            return new AppManifest
            {
                Package = (string)root.Attribute("package"),
                VersionName = (string)root.Attribute(android + "versionName"),
                VersionCode = code
            };
        }

        static string FindManifest()
        {
            var folders = new List<string> { AppContext.BaseDirectory };
            foreach (var asm in System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(PackageManager).Assembly).Assemblies)
            {
                if (!asm.IsDynamic && !string.IsNullOrEmpty(asm.Location))
                    folders.Add(Path.GetDirectoryName(asm.Location));
            }
            return folders.Select(f => Path.Combine(f, "AndroidManifest.xml")).FirstOrDefault(File.Exists);
        }

        /// <summary>
        /// The flags are ignored here. Unlike Android's PackageInfo, this one carries no activity
        /// or service lists for Activities or Services.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var m = Manifest;
            if (packageName != m.Package)
                throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = m.Package, VersionName = m.VersionName, VersionCode = m.VersionCode };
        }
    }
}

namespace Android.Content.Res
{
    /// <summary>The app's assets: the Assets folder beside the app's assemblies.</summary>
    public class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();

        AssetManager()
        {
        }

        internal string PathOf(string fileName) => Path.Combine(AppContext.BaseDirectory, "Assets", fileName);

        internal Stream Open(string fileName)
        {
            var path = PathOf(fileName);
            if (!File.Exists(path))
                throw new FileNotFoundException(fileName);
            return File.OpenRead(path);
        }
    }
}
