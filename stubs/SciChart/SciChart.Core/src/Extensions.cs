// Stand-in for SciChart.Core.Extensions (SciChart is not served here): the extension methods the
// renderer calls.
using System;

namespace SciChart.Core.Extensions
{
    public static class StringExtensions
    {
        /// <summary>True for a null or empty string.</summary>
        public static bool IsEmpty(this string value) => string.IsNullOrEmpty(value);

        /// <summary>True for a null or empty string.</summary>
        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);
    }

    public static class ComparableExtensions
    {
        /// <summary>The value as a double (a date as its ticks).</summary>
        public static double ToDouble(this IComparable value) => value is DateTime date ? date.Ticks : Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
    }
}
