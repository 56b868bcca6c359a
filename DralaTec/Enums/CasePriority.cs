/*
 * Defines case priority numbers 0 to 3 with English labels and converts between the two. The
 * lookups are not symmetric: an unknown number gives empty text, but unknown text gives Low.
 */
using System.Collections.Generic;

namespace DralaTec.Enums
{
    public class CasePriority
    {
        public const int Low = 0;
        public const int Medium = 1;
        public const int High = 2;
        public const int Critical = 3;

        public const string LowText = "Low";
        public const string MediumText = "Medium";
        public const string HighText = "High";
        public const string CriticalText = "Critical";

        /// <summary>
        /// A null or out-of-range number, such as 7, gives an empty string rather than throwing.
        /// </summary>
        public static string GetPriorityText(int? priority)
        {
            if (priority.HasValue)
            {
                switch (priority.GetValueOrDefault())
                {
                    case Low:
                        return LowText;

                    case Medium:
                        return MediumText;

                    case High:
                        return HighText;

                    case Critical:
                        return CriticalText;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "high", null and empty text all fall to the
        /// default and give Low (0).
        /// </summary>
        public static int? GetPriorityFromText(string priorityText)
        {
            switch (priorityText)
            {
                case LowText:
                    return Low;

                case MediumText:
                    return Medium;

                case HighText:
                    return High;

                case CriticalText:
                    return Critical;

                default:
                    return Low;
            }
        }

        /// <summary>
        /// A new list is built on each call, in ascending order, so each label's index equals its
        /// priority number, e.g. index 2 is "High" and High is 2.
        /// </summary>
        public static List<string> GetAllPriorityText()
        {
            return new List<string>()
            {
                LowText,
                MediumText,
                HighText,
                CriticalText
            };
        }
    }
}
