/*
 * Writes and reads unsigned integers as a run of bytes at the buffer's Offset, least significant
 * byte first, with the bit order inside each byte mirrored. Offset advances one position per byte
 * handled. SetIndexedValue sizes the run from bitLength, while GetIndexedValue sizes it from its
 * length argument, so a value round-trips only when callers pass matching sizes.
 */
using System;
using Velledex.CCS.Common.Status;

public class IntegerCodec : BaseCodec, IIntegerCodec, IIndexedValueAccessor
{
    private const int BitsPerByte = 8;

    public void SetIndexedValue(object value, uint bitLength, ByteBuffer buffer)
    {
        // bitLength is truncated to whole bytes, e.g. 12 bits gives one byte; any bytes past the
        // fourth are written as zero.
        uint byteCount = bitLength / BitsPerByte;
        if(buffer.Offset + byteCount > buffer.Buffer.Length)
        {
            throw new StatusException(new Velledex.CCS.Fdi.Core.ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidMessageLength));
        }
        uint number = Convert.ToUInt32(value);
        for(int byteIndex = 0; byteIndex < byteCount; byteIndex++)
        {
            // Example: 0x0102 over 16 bits gives byte 0 = 0x02, mirrored to 0x40, and byte 1 =
            // 0x01, mirrored to 0x80, so the buffer receives 0x40, 0x80.
            byte source = byteIndex < sizeof(uint) ? (byte)(number >> byteIndex * BitsPerByte) : (byte)0;
            byte reversed = 0;
            for(int bit = 0; bit < BitsPerByte; bit++)
            {
                if((1 << bit & source) == 0)
                {
                    continue;
                }
                reversed |= (byte)(0x80 >> bit);
            }
            buffer.Buffer[buffer.Offset] = reversed;
            int position = buffer.Offset;
            buffer.Offset = position + 1;
        }
    }

    /// <summary>
    /// Reads length bytes using the reverse of SetIndexedValue: bytes are taken from the last to the
    /// first, each bit-mirrored, and shifted into a uint, so the first buffer byte ends up least
    /// significant. bitLength is not used.
    /// </summary>
    public object GetIndexedValue(uint bitLength, ByteBuffer buffer, ushort length)
    {
        if(buffer.Offset + length <= buffer.Buffer.Length)
        {
            uint result = 0;
            // start is captured once, so the indexing stays fixed while Offset advances inside the
            // loop.
            int start = buffer.Offset;
            int remaining = length;

            while(remaining > 0)
            {
                byte source = buffer.Buffer[start + remaining - 1];
                byte reversed = 0;
                for(int bit = 0; bit < BitsPerByte; bit++)
                {
                    if((1 << bit & source) == 0)
                    {
                        continue;
                    }
                    reversed |= (byte)(0x80 >> bit);
                }
                // Reading 0x40, 0x80 back takes 0x80 first (mirrored 0x01), then 0x40 (0x02),
                // giving 0x0102. With length above 4, bytes past the first four in the buffer are
                // shifted out of the uint.
                result <<= 8;
                result |= reversed;
                int position = buffer.Offset;
                buffer.Offset = position + 1;
                remaining--;
            }
            return result;
        }
        else
        {
            throw new StatusException(new Velledex.CCS.Fdi.Core.ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidMessageLength), string.Format("{0}", buffer.Buffer));
        }
    }
}
