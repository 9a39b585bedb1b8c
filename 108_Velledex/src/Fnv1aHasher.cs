/// <summary>
/// Hashes each UTF-16 char of a string with 32-bit FNV-1a, so null yields 0 and an empty string
/// yields the offset basis.
/// </summary>
internal sealed class Fnv1aHasher
{
    internal static uint ComputeHash(string text)
    {
        uint hash = default(uint);
        if (text == null)
        {
            return hash;
        }
        hash = 2166136261u;
        for (int index = 0; index < text.Length; index++)
        {
            // XOR comes before the multiply, and unchecked lets the product wrap modulo 2^32.
            hash = unchecked((text[index] ^ hash) * 16777619u);
        }
        return hash;
    }
}
