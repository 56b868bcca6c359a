/*
 * Translates XAML text keys using the DisplayableResources resource file, and exposes the platform
 * ILocalization resolved through DependencyService and cached. Each markup extension reads the
 * culture once, when it is created, and uses it for its lookup.
 */
using DralaTec.Interfaces;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DralaTec.Common
{
    [ContentProperty("Text")]
    public class LocalizationExtension : IMarkupExtension
    {
        private readonly CultureInfo ci;
        const string DefaultResourceID = "DralaTec.Resources.DisplayableResources";
        public string Text { get; set; }

        public LocalizationExtension()
        {
            // On other platforms ci stays null, so ResourceManager looks the key up in the current
            // UI culture.
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
                ci = LocalizationManager.Instance.GetCurrentCultureInfo();
        }

        /// <summary>
        /// Lazy creates the ResourceManager on the first lookup, and every extension shares it.
        /// </summary>
        private static readonly System.Lazy<ResourceManager> ResMgr =
        new System.Lazy<ResourceManager>(() =>
            new ResourceManager(DefaultResourceID, typeof(LocalizationExtension).GetTypeInfo().Assembly));
        public object ProvideValue(System.IServiceProvider serviceProvider)
        {
            if (Text == null)
                return "";
            var translation = ResMgr.Value.GetString(Text, ci);
            // A key with no resource entry is shown as itself; for example, a missing "Save"
            // displays "Save".
            if (translation == null)
            {
                translation = Text;
            }
            return translation;
        }
    }

    public class LocalizationManager
    {
        private static ILocalization _instance;
        public static ILocalization Instance
        {
            get
            {
                return _instance??(_instance = DependencyService.Get<ILocalization>());
            }
        }

    }
}
