/*
 * Reads and writes a single byte at the buffer's current offset and moves the offset forward by
 * one. Each call first calls Advance on the buffer, then checks that one more byte still fits.
 */
using System;

using Velledex.CCS.Common.Status;
using Velledex.CCS.Fdi.Core;

public class ByteCodec : IValueAccessor
{
    public void SetValue(object value, ByteBuffer buffer)
    {
        buffer.Advance();
        if (buffer.Offset + 1 > buffer.Buffer.Length)
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.BufferOverflow));

        int byteValue = Convert.ToInt32(value);
        // Values above 255 are rejected rather than truncated, so 300 raises ValueOutOfRange.
        if (byteValue > byte.MaxValue)
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ValueOutOfRange), "Byte value exceed 255.");

        buffer.Buffer[buffer.Offset++] = unchecked ((byte) byteValue);
    }

    public object GetValue(ByteBuffer buffer)
    {
        buffer.Advance();
        if (buffer.Offset + 1 > buffer.Buffer.Length)
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.BufferOverflow));

        return Convert.ToInt32(buffer.Buffer[buffer.Offset++]);
    }
}
