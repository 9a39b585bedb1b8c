using System;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Encodes and decodes date and time values.
/// </summary>
public class DateTimeCodec2 : ValueCodecBase, IIndexedValueAccessor
{
    #region Private Constant Values

    /// <summary>
    /// The value used to convert bits into bytes.
    /// </summary>
    private const int BytesToBitsConversionValue = 8;
    #endregion

    #region Public Methods

    /// <summary>
    /// Encode the DateTime.
    /// The first four octets hold the milliseconds of the day (lower 28 bits).
    /// The next two octets hold the number of days since Jan 1, 1984.
    /// </summary>
    /// <param name="data">The data.</param>
    /// <param name="bitSize">The bit size.</param>
    /// <param name="dataPropertiesContext">The buffer to write to.</param>
    public void SetIndexedValue(object data, uint bitSize, ByteBuffer dataPropertiesContext)
    {
        // Advance runs before the bounds check, so the check applies to the offset it leaves
        // behind.
        dataPropertiesContext.Advance();
        // Integer division drops any partial byte: a bitSize of 48 gives 6 bytes, and a bitSize of
        // 44 gives 5.
        var byteSize = bitSize / BytesToBitsConversionValue;

        if (data is DateTime)
        {
            // This check uses the byte count from bitSize, but six bytes are always written below.
            // With a bitSize under 48, the writes can still run past the buffer.
            if (dataPropertiesContext.Offset + byteSize > dataPropertiesContext.Buffer.Length)
            {
                throw new StatusException(new ConfigurationStatus(Velledex.CCS.Common.Status.StatusCodes.ConfigurationStatusCode.DataLengthOutsideRange));
            }

            var dt = (DateTime)data;
            // Example: 13:45:30.250 gives 13*3600000 + 45*60000 + 30*1000 + 250 = 49530250. The
            // largest possible value is 86399999, which fits in the 28 bits kept.
            var millisecondsInDay = (dt.Hour * 60 * 60 * 1000 + dt.Minute * 60 * 1000 + dt.Second * 1000 + dt.Millisecond);
            var dateTimeInByteArray = BitConverter.GetBytes(millisecondsInDay);

            var year = dt.Year;
            var month = dt.Month;
            var day = dt.Day;
            // The time of day is dropped from endDate, so the day count is a whole number.
            var startDate = new DateTime(1984, 1, 1);
            var endDate = new DateTime(year, month, day);
            var countDays = (endDate - startDate);
            // Only the low 16 bits are written. Dates before 1984 give a negative count, and dates
            // past 65535 days wrap around silently.
            var dayInByteArray = BitConverter.GetBytes(Convert.ToInt32(countDays.TotalDays));

            // The output is big-endian, with only the low nibble of the top byte kept. The indexes
            // assume BitConverter returns bytes in little-endian order.
            dataPropertiesContext.Buffer[dataPropertiesContext.Offset++] = (byte)(dateTimeInByteArray[3] & 0x0F);
            dataPropertiesContext.Buffer[dataPropertiesContext.Offset++] = dateTimeInByteArray[2];
            dataPropertiesContext.Buffer[dataPropertiesContext.Offset++] = dateTimeInByteArray[1];
            dataPropertiesContext.Buffer[dataPropertiesContext.Offset++] = dateTimeInByteArray[0];
            // Example: 2 January 1984 is day 1 and is written as 0x00 0x01.
            dataPropertiesContext.Buffer[dataPropertiesContext.Offset++] = dayInByteArray[1];
            dataPropertiesContext.Buffer[dataPropertiesContext.Offset++] = dayInByteArray[0];
        }
        else
        {
            throw new StatusException(new ConfigurationStatus(Velledex.CCS.Common.Status.StatusCodes.ConfigurationStatusCode.InvalidObjectType), "Expected data type integer.");
        }
    }

    /// <summary>
    /// Decode the DateTime.
    /// The first four octets hold the milliseconds of the day (lower 28 bits).
    /// The next two octets hold the number of days since Jan 1, 1984.
    /// </summary>
    /// <param name="bitSize">The bit size.</param>
    /// <param name="dataPropertiesContext">The buffer to read from.</param>
    /// <param name="index">The index.</param>
    /// <returns>The decoded date and time.</returns>
    public object GetIndexedValue(uint bitSize, ByteBuffer dataPropertiesContext, ushort index)
    {
        dataPropertiesContext.Advance();
        var bitPosition = dataPropertiesContext.Offset;
        // This bound uses bitSize, but six bytes are always read. A bitSize under 48 can still
        // index past the buffer.
        if (bitPosition + (bitSize / BytesToBitsConversionValue) > dataPropertiesContext.Buffer.Length)
        {
            throw new StatusException(new ConfigurationStatus(Velledex.CCS.Common.Status.StatusCodes.ConfigurationStatusCode.DataLengthOutsideRange));
        }

        int days;
        int mSeconds;

        var dayInByteArray = new byte[4];
        var millisInByteArray = new byte[4];

        // Masking to 28 bits keeps the upper bytes zero, so the ToInt32 calls below are never
        // negative and never exceed their limits. That makes the range checks that follow pass for
        // any input.
        millisInByteArray[3] = (byte)(dataPropertiesContext.Buffer[dataPropertiesContext.Offset++] & 0x0F);
        millisInByteArray[2] = dataPropertiesContext.Buffer[dataPropertiesContext.Offset++];
        millisInByteArray[1] = dataPropertiesContext.Buffer[dataPropertiesContext.Offset++];
        millisInByteArray[0] = dataPropertiesContext.Buffer[dataPropertiesContext.Offset++];
        // Bytes 2 and 3 stay zero, so days is limited to 0 through 65535.
        dayInByteArray[1] = dataPropertiesContext.Buffer[dataPropertiesContext.Offset++];
        dayInByteArray[0] = dataPropertiesContext.Buffer[dataPropertiesContext.Offset++];

        days = BitConverter.ToInt32(dayInByteArray, 0);
        mSeconds = BitConverter.ToInt32(millisInByteArray, 0);

        if (days < 0)
        {
            throw new StatusException(new ConfigurationStatus(Velledex.CCS.Common.Status.StatusCodes.ConfigurationStatusCode.OutOfRange), $@"The days {days} is out of the range of values.");
        }

        if (mSeconds < 0)
        {
            throw new StatusException(new ConfigurationStatus(Velledex.CCS.Common.Status.StatusCodes.ConfigurationStatusCode.OutOfRange), $@"The milliseconds {mSeconds} is out of the range of values.");
        }

        if (days > (Math.Pow(2, 16) - 1))
        {
            throw new StatusException(new ConfigurationStatus(Velledex.CCS.Common.Status.StatusCodes.ConfigurationStatusCode.OutOfRange), $@"The days {days} is out of the range of values.");
        }

        if (mSeconds > (Math.Pow(2, 28) - 1))
        {
            throw new StatusException(new ConfigurationStatus(Velledex.CCS.Common.Status.StatusCodes.ConfigurationStatusCode.OutOfRange), $@"The milliseconds {mSeconds} is out of the range of values.");
        }

        var baseDate = new DateTime(1984, 1, 1);
        var time = new TimeSpan(days, 0, 0, 0);
        var date = baseDate + time;
        // A milliseconds value above 86399999 carries over into the next day or days instead of
        // being rejected.
        var timeOfDay = new TimeSpan(0, 0, 0, 0, mSeconds);
        // Rebuilding from year, month and day drops any time-of-day from date, so the milliseconds
        // are added to midnight.
        var retVal = new DateTime(date.Year, date.Month, date.Day) + timeOfDay;

        return retVal;
    }
    #endregion
}
