using System;

/// <summary>
/// A HART signed integer: two's complement in bitCount bits, most significant bit first, packed
/// like the unsigned values (BitFieldCodec).
/// </summary>
public class IntegerCodec : IIndexedValueAccessor
{
    private readonly BitFieldCodec bits = new BitFieldCodec();

    public void SetIndexedValue(object value, uint bitCount, ByteBuffer buffer)
    {
        bits.SetIndexedValue(unchecked((ulong)Convert.ToInt64(value)) & Mask(bitCount), bitCount, buffer);
    }

    public object GetIndexedValue(uint bitCount, ByteBuffer buffer, ushort size)
    {
        ulong raw = (ulong)bits.GetIndexedValue(bitCount, buffer, size);

        // The sign bit of the field fills the bits above it.
        if (bitCount > 0 && bitCount < 64 && (raw & (1UL << (int)(bitCount - 1))) != 0)
            raw |= ~Mask(bitCount);

        return unchecked((long)raw);
    }

    private static ulong Mask(uint bitCount)
    {
        return bitCount >= 64 ? ulong.MaxValue : (1UL << (int)bitCount) - 1;
    }
}
