// Stand-in for SciChart.Core.Extensions (SciChart is not served here): the extension methods the
// renderer calls.
namespace SciChart.Core.Extensions
{
    public static class StringExtensions
    {
        /// <summary>True for a null or empty string.</summary>
        public static bool IsEmpty(this string value) => string.IsNullOrEmpty(value);

        /// <summary>True for a null or empty string.</summary>
        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);
    }
}
