/*
 * Cuts the first two segments off a '>'-separated location path for display.
 */
using System.Linq;

namespace DralaTec.Helpers
{
    public class StringHelper
    {
        public static string GetDisplayableLocationPath(string locationPath)
        {
            if (string.IsNullOrWhiteSpace(locationPath))
            {
                return "";
            }

            var tokens = locationPath.Split('>');
            if (tokens.Length < 3)
            {
                return "";
            }

            // "A > B > C > D" splits into four parts; skipping two gives " C > D", which trims to
            // "C > D". A path with fewer than three parts gives "".
            return string.Join(">", tokens.Skip(2)).Trim();
        }
    }
}
