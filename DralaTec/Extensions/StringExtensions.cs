/*
 * String helpers for membership and substring tests, plus a fallback for empty text. In compares
 * by ordinal equality, while Is and ContainsAny use the current culture unless a comparison is
 * passed, and both treat null or empty source text as no match.
 */
using System;

namespace DralaTec.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// A null array gives false; a null source never matches; a null element in the array
        /// throws NullReferenceException.
        /// </summary>
        public static bool In(this string source, params string[] strings)
        {
            if (strings != null)
            {
                foreach (var s in strings)
                {
                    if (s.Equals(source))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns another string if the given string is null or empty.
        /// </summary>
        public static string ToNonEmptyString(this string source, string nonEmptyString)
        {
            // Only null and "" are replaced; whitespace such as " " is returned unchanged.
            if (source == null || source == string.Empty)
            {
                return nonEmptyString;
            }

            return source;
        }

        public static bool ContainsAny(this string source, params string[] tokens)
        {
            return source.ContainsAny(StringComparison.CurrentCulture, tokens);
        }

        /// <summary>
        /// An empty token is found at index 0, so any non-empty source that is given "" as a token
        /// returns true.
        /// </summary>
        public static bool ContainsAny(this string source, StringComparison comparison, params string[] tokens)
        {
            if (!string.IsNullOrEmpty(source))
            {
                foreach (var token in tokens)
                {
                    if (source.IndexOf(token, comparison) != -1)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public static bool Is(this string source, params string[] items)
        {
            return source.Is(StringComparison.CurrentCulture, items);
        }

        /// <summary>
        /// Because empty source text returns false first, "".Is("") is false, even though the two
        /// strings are equal.
        /// </summary>
        public static bool Is(this string source, StringComparison comparison, params string[] items)
        {
            if (!string.IsNullOrEmpty(source))
            {
                foreach (var item in items)
                {
                    if (source.Equals(item, comparison))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
