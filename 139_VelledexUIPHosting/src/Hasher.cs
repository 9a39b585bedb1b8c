using System.Linq;

namespace Velledex.UIPHosting
{
    internal static class Hasher
    {
        /// <summary>
        /// Produce a hash value of 4 bytes for the ASCII value of the string passed in.
        /// Use 2166136261 as the initial value to start from
        /// </summary>
        /// <param name="name"> item_name to generate the hash value for</param>
        /// <returns>Hash value of the ASCII string, or 0 when no string is passed in</returns>
        internal static uint FNVHashString(string name)
        {
            // Null and a string hashing to 0 are indistinguishable to callers.
            if (name == null)
            {
                return 0;
            }
            uint hashedValue = 0x811C9DC5;
            int asciiIndex;
            const uint seedValue = 0x01000193;
            for (asciiIndex = 0; asciiIndex < name.Length; asciiIndex++)
            {
                // Each character's UTF-16 code, not an ASCII byte, is XORed in before multiplying;
                // uint arithmetic wraps silently. An empty string returns the start value
                // 0x811C9DC5.
                hashedValue = ((uint)name[asciiIndex] ^ hashedValue) * seedValue;
            }
            return hashedValue;
        }
    }
}
