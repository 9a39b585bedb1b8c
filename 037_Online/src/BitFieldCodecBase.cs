/*
 * Packs unsigned integer fields into a byte buffer bit by bit, most significant bit first, and
 * unpacks them again. Offset names the current byte and Length counts the bits of that byte
 * already used, so successive fields can share a byte, and both methods update the two as they go.
 * Each loop step fills or drains what is left of the current byte and then moves to the next, so
 * one field may span several bytes. Writing ORs bits into place, so the target bits must be zero
 * beforehand.
 */
using System;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Fdi.Core;

public abstract class BitFieldCodecBase : IIndexedValueAccessor
{
    private const int TYPE_SIZE = 8;
    #region Serialize

    public void SetIndexedValue(object value, uint size, ByteBuffer bitPacking)
    {
        // Example: size 10 needs 2 bytes after the rounding below.
        uint byteCount = size / TYPE_SIZE;
        ulong rawValue;
        int remainingBits;
        int freeBits;
        int shiftBits;
        byte part;

        // a partially used byte counts as a whole byte
        if (size % TYPE_SIZE != 0)
        {
            byteCount++;
        }

        if (bitPacking.Offset + byteCount > bitPacking.Buffer.Length)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidArgument));
        }

        rawValue = Convert.ToUInt64(value);
        remainingBits = (int)size;

        while (remainingBits > 0)
        {
            freeBits = TYPE_SIZE - bitPacking.Length;
            // A negative shiftBits means the rest of the value fits in this byte; otherwise it is
            // the count of low bits left for later bytes.
            shiftBits = remainingBits - freeBits;

            if (shiftBits < 0)
            {
                // the remaining bits fit into the current byte
                part = (byte)rawValue;
                part &= (byte)((1 << remainingBits) - 1);
                // The shift places the bits right after the ones already used, e.g. 5 bits with
                // Length 0 go to the top five bits of the byte.
                bitPacking.Buffer[bitPacking.Offset] |= (byte)(part << (TYPE_SIZE - bitPacking.Length - remainingBits));
                bitPacking.Length = bitPacking.Length + remainingBits;

                if (bitPacking.Length >= TYPE_SIZE)
                {
                    bitPacking.Length = bitPacking.Length - TYPE_SIZE;
                    bitPacking.Offset++;
                }
            }
            else
            {
                // fill the rest of the current byte and move on
                part = (byte)(rawValue >> shiftBits);
                // Example: 683 in 10 bits with Length 3 puts its top 5 bits, 10101, in the low end
                // of this byte and leaves 5 bits for the next one.
                part &= (byte)((1 << freeBits) - 1);
                bitPacking.Buffer[bitPacking.Offset] |= part;
                bitPacking.Length = 0;
                bitPacking.Offset++;
            }

            remainingBits = shiftBits;
        }
    }
    #endregion

    #region Deserialize

    public object GetIndexedValue(uint bitCount, ByteBuffer bitPacking, ushort dataTypeId)
    {
        uint byteCount = bitCount / TYPE_SIZE;
        ulong value;
        int remainingBits;
        int availableBits;
        int shiftBits;
        byte rawValue;

        // a partially used byte counts as a whole byte
        if (bitCount % TYPE_SIZE != 0)
        {
            byteCount++;
        }

        if (bitPacking.Offset + byteCount > bitPacking.Buffer.Length)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidArgument), $"{bitPacking.Buffer}");
        }

        remainingBits = (int)bitCount;
        value = 0;

        while (remainingBits > 0)
        {
            availableBits = TYPE_SIZE - bitPacking.Length;
            shiftBits = remainingBits - availableBits;

            if (shiftBits < 0)
            {
                // the remaining bits are inside the current byte
                rawValue = bitPacking.Buffer[bitPacking.Offset];
                rawValue >>= TYPE_SIZE - bitPacking.Length - remainingBits;
                // The last piece holds the lowest bits, so it needs no shift; reading that 683
                // back gives 672 from the first piece plus 11 here.
                value |= (byte)(rawValue & ((1 << remainingBits) - 1));
                bitPacking.Length = bitPacking.Length + remainingBits;

                if (bitPacking.Length >= TYPE_SIZE)
                {
                    bitPacking.Length = bitPacking.Length - TYPE_SIZE;
                    bitPacking.Offset++;
                }
            }
            else
            {
                // take the rest of the current byte and move on
                rawValue = bitPacking.Buffer[bitPacking.Offset];
                rawValue &= (byte)((1 << availableBits) - 1);
                value |= ((ulong)rawValue << shiftBits);
                bitPacking.Length = 0;
                bitPacking.Offset++;
            }

            remainingBits = shiftBits;
        }

        return value;
    }
    #endregion

    protected BitFieldCodecBase()
    {
    }
}
