using System;
using System.Globalization;
using System.Threading;
using DralaTec.Helpers;
using DralaTec.Interfaces;
using Java.Util;

[assembly: Xamarin.Forms.Dependency(typeof(DralaTec.Droid.Implementations.AndroidLocalization))]

namespace DralaTec.Droid.Implementations
{
    public class AndroidLocalization : ILocalization
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            var netLanguage = "en";
            Locale androidLocale = Locale.Default;
            // Java locales use underscores ("en_US") while .NET cultures use hyphens ("en-US"), so
            // the separator is swapped before mapping.
            netLanguage = AndroidToDotnetLanguage(androidLocale.ToString().Replace("_", "-"));
            CultureInfo ci = null;
            try
            {
                ci = new CultureInfo(netLanguage);
            }
            catch (System.Globalization.CultureNotFoundException ex1)
            {
                // Android locale not valid .NET culture (eg. "en-ES" : English in Spain)
                // fallback to first characters, in this case "en"

                try
                {
                    // The fallback keeps only the language part of the identifier, so an unknown
                    // region still resolves to its base language.
                    var fallback = ToDotnetFallbackLanguage(new CultureHelper(netLanguage));
                    ci = new CultureInfo(fallback);
                }
                catch (CultureNotFoundException ex2)
                {
                    // Android language not valid .NET culture, falling back to English
                    ci = new CultureInfo("en");
                }
            }
            return ci;
        }

        public void SetLocale(CultureInfo ci)
        {
            // Both the formatting culture and the UI culture are set, and only on the calling
            // thread.
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        string AndroidToDotnetLanguage(string androidLanguage)
        {
            var netLanguage = androidLanguage;
            switch (androidLanguage)
            {
                case "ms-BN":   // "Malaysian (Brunei)" not supported .NET culture
                case "ms-MY":   // "Malaysian (Malaysia)" not supported .NET culture
                case "ms-SG":   // "Malaysian (Singapore)" not supported .NET culture
                    netLanguage = "ms"; // closest supported
                    break;
                case "in-ID":  // Indonesian (Indonesia)
                               // Android may report "in-ID" instead of "id-ID",
                               // which .NET expects

                    netLanguage = "id-ID";  // closest supported
                    break;
                case "gsw-CH":  // "Schwiizertüütsch (Swiss German)" not supported .NET culture
                                // use German (Switzerland)
                    netLanguage = "de-CH";  //closest supported

                    break;
            }
            return netLanguage;
        }
        string ToDotnetFallbackLanguage(CultureHelper platCulture)
        {
            // Swiss German has no usable base-language culture, so it is mapped to German
            // (Switzerland) rather than its own code.
            var netLanguage = platCulture.LanguageCode; // use the first part of the identifier (two chars, usually);
            switch (platCulture.LanguageCode)
            {
                case "gsw":
                    netLanguage = "de-CH";  // equivalent to German (Switzerland) for this app
                    break;
            }
            return netLanguage;
        }
    }
}
