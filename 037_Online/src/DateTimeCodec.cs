/*
 * Encodes a date as three bytes in the order day, month, year, with the year stored as an offset
 * from 1900, and decodes that layout back into a DateTime. Both directions call Advance, check
 * that bitCount/8 bytes fit from the current offset, then move the offset past the three bytes.
 */
using System;

using Velledex.CCS.Common.Status;
using Velledex.CCS.Fdi.Core;

public class DateTimeCodec : CodecBase, IIndexedValueAccessor
{
    private const int BitsPerByte = 8;

    public void SetIndexedValue(object value, uint bitCount, ByteBuffer buffer)
    {
        buffer.Advance();
        uint byteCount = bitCount / BitsPerByte;
        if (buffer.Offset + byteCount > buffer.Buffer.Length)
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.BufferOverflow));

        int year;
        int month;
        int day;
        // A null value is written as three zero bytes, and decoding turns these back into null
        // because day 0 is not a valid date.
        if (value == null)
        {
            year = 0;
            month = 0;
            day = 0;
        }
        else
        {
            if (value.GetType() != typeof (DateTime))
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidDataType), "Expected data type uint.");

            DateTime dateTime = (DateTime) value;
            year = dateTime.Year;
            month = dateTime.Month;
            day = dateTime.Day;
            // Years before 1900 are clamped, so 1850 is stored as 0 and 2024 as 124.
            if (year < 1900)
                year = 1900;
            year -= 1900;
        }

        buffer.Buffer[buffer.Offset++] = unchecked ((byte) day);
        buffer.Buffer[buffer.Offset++] = unchecked ((byte) month);
        buffer.Buffer[buffer.Offset++] = unchecked ((byte) year);
    }

    public object GetIndexedValue(uint bitCount, ByteBuffer buffer, ushort elementCount)
    {
        buffer.Advance();
        uint byteCount = bitCount / BitsPerByte;
        if (buffer.Offset + byteCount > buffer.Buffer.Length)
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.BufferOverflow));

        int day = buffer.Buffer[buffer.Offset++];
        int month = buffer.Buffer[buffer.Offset++];
        int year = buffer.Buffer[buffer.Offset++];
        if (year < 0)
            return null;

        year += 1900;
        // Invalid combinations such as day 31 of month 2 make the constructor throw, and they are
        // returned as null.
        try
        {
            return new DateTime(year, month, day);
        }
        catch (Exception)
        {
            return null;
        }
    }
}
