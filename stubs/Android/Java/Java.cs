// Stands in for Android's Java bindings (Mono.Android): Java.Lang.Object, Java.IO.File and
// Java.Util.Calendar/Locale, on the system clock and the current culture.
using System;
using System.Globalization;

namespace Java.Lang
{
    /// <summary>Base of every Java-side object; here it holds nothing.</summary>
    public class Object : IDisposable
    {
        public Object()
        {
        }

        public IntPtr Handle => IntPtr.Zero;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        readonly string path;

        public File(string pathname)
        {
            path = pathname;
        }

        public string Path => path;

        public string AbsolutePath => System.IO.Path.GetFullPath(path);

        public override string ToString() => path;
    }
}

namespace Java.Util
{
    /// <summary>Calendar field numbers, as java.util.Calendar numbers them.</summary>
    public enum CalendarField
    {
        HourOfDay = 11,
        Minute = 12,
        Second = 13,
        Millisecond = 14
    }

    /// <summary>
    /// A Gregorian calendar in the local time zone. Setting a field keeps the others, as Java
    /// does (so the milliseconds of the moment it was made stay).
    /// </summary>
    public class Calendar : Java.Lang.Object
    {
        DateTime local;

        Calendar(DateTime local)
        {
            this.local = local;
        }

        /// <summary>A calendar at the current moment, local time.</summary>
        public static Calendar Instance => new Calendar(DateTime.Now);

        public void Set(CalendarField field, int value)
        {
            switch (field)
            {
                case CalendarField.HourOfDay:
                    local = local.AddHours(value - local.Hour);
                    break;
                case CalendarField.Minute:
                    local = local.AddMinutes(value - local.Minute);
                    break;
                case CalendarField.Second:
                    local = local.AddSeconds(value - local.Second);
                    break;
                case CalendarField.Millisecond:
                    local = local.AddMilliseconds(value - local.Millisecond);
                    break;
            }
        }

        public int Get(CalendarField field)
        {
            switch (field)
            {
                case CalendarField.HourOfDay: return local.Hour;
                case CalendarField.Minute: return local.Minute;
                case CalendarField.Second: return local.Second;
                default: return local.Millisecond;
            }
        }

        /// <summary>Milliseconds since the Unix epoch.</summary>
        public long TimeInMillis => new DateTimeOffset(DateTime.SpecifyKind(local, DateTimeKind.Local)).ToUnixTimeMilliseconds();
    }

    /// <summary>A locale taken from the current .NET culture, written the Java way ("en_US").</summary>
    public class Locale : Java.Lang.Object
    {
        readonly CultureInfo culture;

        Locale(CultureInfo culture)
        {
            this.culture = culture;
        }

        public static Locale Default => new Locale(CultureInfo.CurrentCulture);

        public string Language => culture.TwoLetterISOLanguageName == "iv" ? "" : culture.TwoLetterISOLanguageName;

        public string Country
        {
            get
            {
                if (culture.IsNeutralCulture || culture.Name.Length == 0)
                    return "";
                try { return new RegionInfo(culture.Name).TwoLetterISORegionName; }
                catch (ArgumentException) { return ""; }
            }
        }

        public override string ToString()
        {
            var country = Country;
            return country.Length == 0 ? Language : Language + "_" + country;
        }
    }
}
