/*
 * Packs a DateTime into a seven-byte field and unpacks it again, reading and writing at the
 * buffer's Offset and moving it forward one byte per step. SetIndexedValue writes the milliseconds
 * within the minute as a 16-bit big-endian count. It then writes the minute, a byte holding the
 * daylight-saving flag above the hour, a byte holding the weekday above the day, the month, and a
 * two-digit year. GetIndexedValue reads the same layout, masks away the flag and weekday bits, and
 * rebuilds the century from the current UTC year. It then passes the parts to IsValidDateTime and
 * returns null instead of a DateTime when they fail. Both methods call buffer.Advance() before
 * checking that bitLength/8 bytes fit after Offset.
 */
using System;
using Velledex.CCS.Common.Status;

public class DateTimeCodec : IEventNotifier, IIndexedValueAccessor
{
    private const int BitsPerByte = 8;

    public void SetIndexedValue(object value, uint bitLength, ByteBuffer buffer)
    {
        DateTime dateTime = default(DateTime);
        int year = default(int);
        int month = default(int);
        int day = default(int);
        int hour = default(int);
        int daylightSaving = default(int);
        int minute = default(int);
        int second = default(int);
        int milliseconds = default(int);
        DayOfWeek dayOfWeek = default(DayOfWeek);
        int weekday = default(int);
        int position;

        // Advance runs before the bounds check below, so the check is made against whatever Offset
        // it leaves.
        buffer.Advance();
        uint byteCount = bitLength / BitsPerByte;
        // The runtime type must be exactly DateTime; any other type, even one Convert.ToDateTime
        // could convert such as a string, is rejected with InvalidDataType.
        if(value.GetType() != typeof(DateTime))
        {
            throw new StatusException(new Velledex.CCS.Fdi.Core.ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidDataType), "Expected data type integer.");
        }
        if(buffer.Offset + byteCount > buffer.Buffer.Length)
        {
            throw new StatusException(new Velledex.CCS.Fdi.Core.ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidMessageLength));
        }
        dateTime = Convert.ToDateTime(value);
        // Only the last two digits of the year are kept, e.g. 2024 gives 24; the reader rebuilds
        // the century.
        year = dateTime.Year % 100;
        if(year < 0)
        {
            throw new StatusException(new Velledex.CCS.Fdi.Core.ConfigurationStatus(StatusCodes.ConfigurationStatusCode.OutOfRange), string.Format("Year cannot be {0} per FF Spec.", year));
        }
        else if(year > 99)
        {
            throw new StatusException(new Velledex.CCS.Fdi.Core.ConfigurationStatus(StatusCodes.ConfigurationStatusCode.OutOfRange), string.Format("Year cannot be {0} per FF Spec.", year));
        }
        else
        {
            month = dateTime.Month;
            day = dateTime.Day;
            hour = dateTime.Hour;
            // IsDaylightSavingTime judges the value against the local time zone; the flag ends up
            // in bit 7 of the hour byte.
            daylightSaving = Convert.ToInt32((dateTime.IsDaylightSavingTime()) ? 1 : 0);
            minute = dateTime.Minute;
            second = dateTime.Second;
            // Seconds and milliseconds share one count of milliseconds within the minute: 56.789 s
            // gives 56789 (0xDDD5), and the largest possible value, 59999, still fits in 16 bits.
            milliseconds = dateTime.Millisecond + (second * 1000);
            dayOfWeek = dateTime.DayOfWeek;
            // Weekdays are numbered Monday 1 through Sunday 7, so they fit in the three high bits
            // of the day byte.
            switch (dayOfWeek)
            {
                case DayOfWeek.Sunday:
                    weekday = 7;
                    break;
                case DayOfWeek.Monday:
                    weekday = 1;
                    break;
                case DayOfWeek.Tuesday:
                    weekday = 2;
                    break;
                case DayOfWeek.Wednesday:
                    weekday = 3;
                    break;
                case DayOfWeek.Thursday:
                    weekday = 4;
                    break;
                case DayOfWeek.Friday:
                    weekday = 5;
                    break;
                case DayOfWeek.Saturday:
                    weekday = 6;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // BitConverter uses host byte order, so on a little-endian host index 1 is the high
            // byte; writing index 1 then index 0 puts 56789 into the buffer as 0xDD, 0xD5.
            byte[] millisecondBytes = BitConverter.GetBytes(milliseconds);
            position = buffer.Offset;
            buffer.Offset = position + 1;
            buffer.Buffer[position] = millisecondBytes[1];
            position = buffer.Offset;
            buffer.Offset = position + 1;
            buffer.Buffer[position] = millisecondBytes[0];
            position = buffer.Offset;
            buffer.Offset = position + 1;
            // The minute takes the low six bits, which hold 0–59.
            buffer.Buffer[position] = Convert.ToByte(minute & 63);
            // The flag is written at the current Offset without advancing and shifted to bit 7,
            // and the hour is then ORed into the low five bits of the same byte before Offset
            // moves. The plain assignment first clears whatever the byte held; with daylight
            // saving on and hour 14 the byte is 0x8E.
            buffer.Buffer[buffer.Offset] = Convert.ToByte(daylightSaving);
            buffer.Buffer[buffer.Offset] <<= 7;
            position = buffer.Offset;
            buffer.Offset = position + 1;
            buffer.Buffer[position] |= Convert.ToByte(hour & 31);
            // Same pattern: the weekday goes to bits 5–7 and the day to bits 0–4, so a Wednesday
            // the 15th gives 0x60 | 0x0F = 0x6F.
            buffer.Buffer[buffer.Offset] = Convert.ToByte(weekday);
            buffer.Buffer[buffer.Offset] <<= 5;
            position = buffer.Offset;
            buffer.Offset = position + 1;
            buffer.Buffer[position] |= Convert.ToByte(day & 31);
            position = buffer.Offset;
            buffer.Offset = position + 1;
            // The month fills the low four bits, then the two-digit year takes a whole byte,
            // making seven bytes written in all.
            buffer.Buffer[position] = Convert.ToByte(month & 15);
            position = buffer.Offset;
            buffer.Offset = position + 1;
            buffer.Buffer[position] = Convert.ToByte(year & 255);
        }
    }

    public object GetIndexedValue(uint bitLength, ByteBuffer buffer, ushort length)
    {
        int hour = default(int);
        int millisecond = default(int);
        int second = default(int);
        int minute = default(int);
        int day = default(int);
        int month = default(int);
        int twoDigitYear = default(int);
        int year = default(int);
        int position;

        buffer.Advance();
        uint byteCount = bitLength / BitsPerByte;
        if(buffer.Offset + byteCount > buffer.Buffer.Length)
        {
            throw new StatusException(new Velledex.CCS.Fdi.Core.ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidMessageLength));
        }
        // The two bytes go into value[1] then value[0] so that, on a little-endian host, ToUInt16
        // treats the first buffer byte as the high byte, undoing the writer's order.
        byte[] value = new byte[4];
        position = buffer.Offset;
        buffer.Offset = position + 1;
        value[1] = buffer.Buffer[position];
        position = buffer.Offset;
        buffer.Offset = position + 1;
        value[0] = buffer.Buffer[position];

        int milliseconds = Convert.ToInt32(BitConverter.ToUInt16(value, 0));
        // The count is split back into parts: 56789 gives 789 ms and 56 s. Any 16-bit count can
        // arrive, so second can reach 65 and is left for IsValidDateTime to reject.
        millisecond = Convert.ToInt32(milliseconds % 1000);
        second = Convert.ToInt32((milliseconds - millisecond) / 1000);

        position = buffer.Offset;
        buffer.Offset = position + 1;
        minute = Convert.ToInt32(buffer.Buffer[position]) & 63;
        position = buffer.Offset;
        buffer.Offset = position + 1;
        // The masks drop the bits the writer packed beside these fields, the daylight-saving flag
        // above the hour and the weekday above the day, so neither is read back.
        hour = Convert.ToInt32(buffer.Buffer[position]) & 31;
        position = buffer.Offset;
        buffer.Offset = position + 1;
        day = Convert.ToInt32(buffer.Buffer[position]) & 31;
        // A zero day or month is taken as 1 rather than rejected, so with the clock in 20xx seven
        // zero bytes decode to midnight on 1 January 2000.
        if(day == 0)
        {
            day = 1;
        }
        position = buffer.Offset;
        buffer.Offset = position + 1;
        month = Convert.ToInt32(buffer.Buffer[position]) & 15;
        if(month == 0)
        {
            month = 1;
        }
        position = buffer.Offset;
        buffer.Offset = position + 1;
        // The year byte can hold up to 255, so values above 99 are rejected here with OutOfRange.
        twoDigitYear = Convert.ToInt32(buffer.Buffer[position]) & 255;

        if(twoDigitYear < 0)
        {
            throw new StatusException(new Velledex.CCS.Fdi.Core.ConfigurationStatus(StatusCodes.ConfigurationStatusCode.OutOfRange), string.Format("Year cannot be {0} per FF Spec.", twoDigitYear));
        }
        else if(twoDigitYear > 99)
        {
            throw new StatusException(new Velledex.CCS.Fdi.Core.ConfigurationStatus(StatusCodes.ConfigurationStatusCode.OutOfRange), string.Format("Year cannot be {0} per FF Spec.", twoDigitYear));
        }

        // The century comes from the current UTC clock, so the same bytes can decode differently
        // in another century. With the clock in 20xx, 71–99 map to 1971–1999 and 0–70 map to
        // 2000–2070.
        int yearFirstTwoDigits = DateTime.UtcNow.Year / 100;
        int century = (twoDigitYear > 70) ? yearFirstTwoDigits - 1 : yearFirstTwoDigits;
        year = (century * 100) + twoDigitYear;

        // Parts that fail the check give null rather than an exception, so callers must handle a
        // null result.
        if(IsValidDateTime(year, month, day, hour, minute, second, millisecond))
        {
            return new DateTime(year, month, day, hour, minute, second, millisecond);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Checks each part against calendar limits and returns false at the first one out of range; it
    /// gates the DateTime constructor in GetIndexedValue.
    /// </summary>
    private bool IsValidDateTime(int year, int month, int day, int hour, int minute, int second, int millisecond)
    {
        bool leapYear = false;
        if(month < 1)
        {
            return false;
        }
        if(month > 12)
        {
            return false;
        }
        // Gregorian rule: a year divisible by 4 and not by 100, or divisible by 400, is a leap
        // year, so 2024 and 2000 are leap years and 2100 is not.
        if(year % 4 == 0)
        {
            if(year % 100 != 0)
            {
                leapYear = true;
            }
            else if(year % 400 == 0)
            {
                leapYear = true;
            }
        }
        // Months outside 1–12 were already refused, so every value reaching here matches a case;
        // February allows a 29th day only in a leap year.
        switch (month)
        {
            case 1:
            case 3:
            case 5:
            case 7:
            case 8:
            case 10:
            case 12:
                if(day < 0)
                {
                    return false;
                }
                if(day > 31)
                {
                    return false;
                }
                break;
            case 4:
            case 6:
            case 9:
            case 11:
                if(day < 1)
                {
                    return false;
                }
                if(day > 30)
                {
                    return false;
                }
                break;
            case 2:
                if(leapYear == false)
                {
                    if(day < 1)
                    {
                        return false;
                    }
                    if(day > 28)
                    {
                        return false;
                    }
                }
                else
                {
                    if(day < 1)
                    {
                        return false;
                    }
                    if(day > 29)
                    {
                        return false;
                    }
                }
                break;
        }
        // Hours must lie in 0–23, and minutes and seconds in 0–59.
        if(hour < 0)
        {
            return false;
        }
        if(hour > 23)
        {
            return false;
        }
        if(minute < 0)
        {
            return false;
        }
        if(minute > 59)
        {
            return false;
        }
        if(second < 0)
        {
            return false;
        }
        if(second > 59)
        {
            return false;
        }
        if(millisecond < 0)
        {
            return false;
        }
        if(millisecond > 59999)
        {
            return false;
        }
        return true;
    }
}
