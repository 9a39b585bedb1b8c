using System;
using Velledex.CCS.Common.DotNet.Interfaces;

namespace Velledex.CCS.Common.DotNet.Implementation
{
    /// <summary>
    /// The IDotNetWrapper a host passes to the bootstrappers: each call goes straight to the .NET framework.
    /// </summary>
    public class DotNetWrapper : IDotNetWrapper
    {
        public bool EnumTryParse<TEnum>(string value, bool ignoreCase, out TEnum result) where TEnum : struct
        {
            return Enum.TryParse(value, ignoreCase, out result);
        }

        public bool UInt32TryParse(string s, ref uint result)
        {
            return uint.TryParse(s, out result);
        }

        public int ArrayFindIndex<T>(T[] array, Predicate<T> match)
        {
            return Array.FindIndex(array, match);
        }

        public void ArrayConstrainedCopy(Array sourceArray, int sourceIndex, Array destinationArray, int destinationIndex, int length)
        {
            Array.ConstrainedCopy(sourceArray, sourceIndex, destinationArray, destinationIndex, length);
        }
    }
}
