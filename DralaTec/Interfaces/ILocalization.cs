/*
 * Reads the current CultureInfo and sets the app locale.
 */
using System.Globalization;

namespace DralaTec.Interfaces
{
    public interface ILocalization
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo ci);
    }
}
