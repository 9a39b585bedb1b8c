/*
 * Converts one value to an IEEE 754 double and back as eight big-endian bytes in a shared
 * ByteBuffer. Both directions call Advance, check that eight bytes fit from Offset, then move
 * Offset past them so the next accessor starts there.
 */
using System;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// A HART double: eight bytes, IEEE 754 double precision, most significant byte first.
/// </summary>
public class DoubleCodec : IIndexedValueAccessor
{
    private const int ByteCount = 8;

    public void SetIndexedValue(object value, uint bitCount, ByteBuffer buffer)
    {
        buffer.Advance();
        // Throws BufferOverflow before copying, so a buffer that is too short never gets a partial
        // value.
        if (buffer.Offset + ByteCount > buffer.Buffer.Length)
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.BufferOverflow));

        byte[] bytes = BitConverter.GetBytes(Convert.ToDouble(value));
        // Little-endian hosts reverse the bytes, so 1.0 is stored as 3F F0 00 00 00 00 00 00.
        if (BitConverter.IsLittleEndian)
            Array.Reverse(bytes);

        Buffer.BlockCopy(bytes, 0, buffer.Buffer, buffer.Offset, ByteCount);
        buffer.Offset += ByteCount;
    }

    public object GetIndexedValue(uint bitCount, ByteBuffer buffer, ushort size)
    {
        buffer.Advance();
        if (buffer.Offset + ByteCount > buffer.Buffer.Length)
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.BufferOverflow));

        byte[] bytes = new byte[ByteCount];
        Buffer.BlockCopy(buffer.Buffer, buffer.Offset, bytes, 0, ByteCount);
        buffer.Offset += ByteCount;
        if (BitConverter.IsLittleEndian)
            Array.Reverse(bytes);

        return BitConverter.ToDouble(bytes, 0);
    }
}
