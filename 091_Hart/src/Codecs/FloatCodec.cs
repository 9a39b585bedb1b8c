/*
 * Converts one value to an IEEE 754 single and back as four big-endian bytes in a shared
 * ByteBuffer. Both directions call Advance, check that four bytes fit from Offset, then move
 * Offset past them so the next accessor starts there.
 */
using System;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// A HART float: four bytes, IEEE 754 single precision, most significant byte first.
/// </summary>
public class FloatCodec : IIndexedValueAccessor
{
    private const int ByteCount = 4;

    public void SetIndexedValue(object value, uint bitCount, ByteBuffer buffer)
    {
        buffer.Advance();
        // Throws BufferOverflow before copying, so a buffer that is too short never gets a partial
        // value.
        if (buffer.Offset + ByteCount > buffer.Buffer.Length)
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.BufferOverflow));

        // Convert.ToSingle rounds a wider input such as a double to single precision.
        byte[] bytes = BitConverter.GetBytes(Convert.ToSingle(value));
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
        // Little-endian hosts reverse the bytes before ToSingle, so 3F 80 00 00 decodes as 1.0.
        if (BitConverter.IsLittleEndian)
            Array.Reverse(bytes);

        return BitConverter.ToSingle(bytes, 0);
    }
}
