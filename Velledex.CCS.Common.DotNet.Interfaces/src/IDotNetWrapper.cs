using System;

namespace Velledex.CCS.Common.DotNet.Interfaces
{
    /// <summary>
    /// Wraps static .NET framework calls behind an interface, so their users can be given another implementation.
    /// </summary>
    public interface IDotNetWrapper
    {
        /// <summary>
        /// Enum.TryParse: parses the name (or number) into TEnum; false when it names no member.
        /// </summary>
        bool EnumTryParse<TEnum>(string value, bool ignoreCase, out TEnum result) where TEnum : struct;

        /// <summary>
        /// uint.TryParse: parses the text into result; false (and result 0) when it is no unsigned 32 bit number.
        /// </summary>
        bool UInt32TryParse(string s, ref uint result);

        /// <summary>
        /// Array.FindIndex: index of the first element matching the predicate, -1 when none does.
        /// </summary>
        int ArrayFindIndex<T>(T[] array, Predicate<T> match);

        /// <summary>
        /// Array.ConstrainedCopy: copies length elements, all or nothing.
        /// </summary>
        void ArrayConstrainedCopy(Array sourceArray, int sourceIndex, Array destinationArray, int destinationIndex, int length);
    }
}
