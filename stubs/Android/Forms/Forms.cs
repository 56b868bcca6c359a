// Stands in for the Xamarin.Forms Android platform's start-up: Forms.Init (platform services on the
// main thread's looper, device info, system styles, the store of Application.Properties, renderer
// registration) and ExportRendererAttribute.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AContext = Android.Content.Context;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }

        public ExportRendererAttribute(Type handler, Type target, Type[] supportedVisuals) : base(handler, target, supportedVisuals)
        {
        }
    }

    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Readies Xamarin.Forms for the activity: after this, Device, DependencyService and
        /// new Application work. Can be called again for a new activity.
        /// </summary>
        public static void Init(AContext activity, Bundle bundle)
        {
            if (activity == null) throw new ArgumentNullException(nameof(activity));
            if (Looper.MainLooper == null || Looper.MainLooper.Thread == null)
                Looper.PrepareMainLooper();

            Device.PlatformServices = new AndroidPlatformServices(activity);
            // The idiom is always Phone here. Xamarin.Forms picks Phone or Tablet from the
            // device's smallest screen width.
            Device.SetIdiom(TargetIdiom.Phone);
            // The flow direction is always left to right here. Xamarin.Forms takes it from the
            // device's layout direction, so right-to-left languages are not mirrored.
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            Device.Info = new AndroidDeviceInfo();

            DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
            DependencyService.Register<IDeserializer, Deserializer>();

            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });

            PopupManager.Subscribe(activity);
            IsInitialized = true;
        }
    }

    sealed class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();
        readonly AContext context;
        readonly Handler handler;

        public AndroidPlatformServices(AContext context)
        {
            this.context = context;
            handler = new Handler(Looper.MainLooper);
        }

        public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// This is always Light here. Xamarin.Forms reads the system's night mode, so dark theme
        /// handling never runs in this stub.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        /// <summary>Always queued, also from the main thread, as Android's handler does.</summary>
        public void BeginInvokeOnMainThread(Action action) => handler.Post(action);

        public Ticker CreateTicker() => new LooperTicker(Looper.MainLooper);

        /// <summary>The assemblies loaded in the app's process (this stand-in's load context).</summary>
        public Assembly[] GetAssemblies() => AssemblyLoadContext.GetLoadContext(typeof(AndroidPlatformServices).Assembly).Assemblies.ToArray();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                var sb = new StringBuilder(hash.Length * 2);
                foreach (var b in hash) sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        /// <summary>Android's sizes in scaled pixels.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Default:
                    if (typeof(Entry).IsAssignableFrom(targetElementType) || typeof(Editor).IsAssignableFrom(targetElementType) || typeof(SearchBar).IsAssignableFrom(targetElementType))
                        return 18;
                    return 14;
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: throw new ArgumentOutOfRangeException(nameof(size));
            }
        }

        /// <summary>
        /// This always returns Color.Default here, whatever the name. Xamarin.Forms resolves
        /// Android's named system colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                return null;
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage(AppFolders.Data);

        /// <summary>Hands the address to the system to open (ACTION_VIEW).</summary>
        public void OpenUriAction(Uri uri)
        {
            context.StartActivity(new global::Android.Content.Intent(global::Android.Content.Intent.ActionView, global::Android.Net.Uri.Parse(uri.OriginalString)));
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            handler.PostDelayed(() =>
            {
                if (callback())
                    StartTimer(interval, callback);
            }, (long)interval.TotalMilliseconds);
        }

        public void QuitApplication()
        {
            (context as global::Android.App.Activity)?.Finish();
        }

        /// <summary>Nothing is drawn here, so a native control takes no room.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
    }

    /// <summary>Animation frames every 16 ms on the main thread while animations run.</summary>
    sealed class LooperTicker : Ticker
    {
        readonly Looper looper;
        int generation;
        bool enabled;

        public LooperTicker(Looper looper)
        {
            this.looper = looper;
        }

        protected override void EnableTimer()
        {
            if (enabled) return;
            enabled = true;
            Schedule(++generation);
        }

        protected override void DisableTimer()
        {
            enabled = false;
            generation++;
        }

        void Schedule(int gen)
        {
            // Frames come at a fixed 16 ms here, not at the display's refresh rate as with
            // Android's animator.
            looper.Enqueue(() =>
            {
                if (!enabled || gen != generation) return;
                SendSignals(-1);
                if (enabled && gen == generation) Schedule(gen);
            }, 16, true);
        }
    }

    /// <summary>A phone screen of 1080 x 1920 pixels at 420 dpi.</summary>
    sealed class AndroidDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// These numbers are fixed here. Xamarin.Forms reads them from the display metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);

        /// <summary>
        /// This divides the pixel size by ScalingFactor: 1080 / 2.625 ≈ 411.4 and 1920 / 2.625 ≈
        /// 731.4 device-independent units.
        /// </summary>
        public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 1920 / ScalingFactor);

        /// <summary>
        /// This is 420 dpi divided by Android's 160 dpi baseline: 420 / 160 = 2.625.
        /// </summary>
        public override double ScalingFactor => 2.625;
    }

    /// <summary>The system text styles (Device.Styles) with Android's sizes.</summary>
    public sealed class ResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            resources[Device.Styles.TitleStyleKey] = LabelStyle(24);
            resources[Device.Styles.SubtitleStyleKey] = LabelStyle(16);
            resources[Device.Styles.BodyStyleKey] = LabelStyle(16);
            resources[Device.Styles.CaptionStyleKey] = LabelStyle(12);
            resources[Device.Styles.ListItemTextStyleKey] = LabelStyle(16);
            resources[Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(14);
            return resources;
        }

        static Style LabelStyle(double fontSize)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = fontSize });
            return style;
        }
    }

    /// <summary>
    /// Keeps Application.Properties in PropertyStore.forms in the app's data folder, with the
    /// values' .NET types.
    /// </summary>
    public sealed class Deserializer : IDeserializer
    {
        const string FileName = "PropertyStore.forms";

        static string StorePath => Path.Combine(AppFolders.Data, FileName);

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> result = null;
            try
            {
                if (File.Exists(StorePath))
                {
                    using (var stream = File.OpenRead(StorePath))
                    {
                        if (stream.Length > 0)
                            result = (IDictionary<string, object>)new DataContractSerializer(typeof(Dictionary<string, object>)).ReadObject(stream);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Could not read the saved properties: " + ex.Message);
            }
            return Task.FromResult(result);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            properties = new Dictionary<string, object>(properties);
            Directory.CreateDirectory(AppFolders.Data);
            var temp = StorePath + ".tmp";
            using (var stream = File.Create(temp))
                new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(stream, properties);
            File.Move(temp, StorePath, true);
            return Task.CompletedTask;
        }
    }

    static class AppFolders
    {
        /// <summary>The app's private data folder (where the app keeps its database too).</summary>
        public static string Data => System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData, System.Environment.SpecialFolderOption.Create);
    }

    sealed class AppStorage : IIsolatedStorageFile
    {
        readonly string root;

        public AppStorage(string root)
        {
            this.root = root;
        }

        string Full(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }
}
