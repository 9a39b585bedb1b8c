/*
 * Writes a byte array as a fixed-width field of size/8 bytes, zero-padding short input, and reads
 * a field back into a new array.
 */
using System;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Fdi.Core;

public abstract class ByteArrayCodecBase : IIndexedValueAccessor
{
    private const int TYPE_SIZE = 8;
    #region Serialize

    public void SetIndexedValue(object value, uint size, ByteBuffer bitPacking)
    {
        int index;

        bitPacking.Advance();

        //We expect a value of type byte[]
        if (value.GetType() != typeof(byte[]))
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ValueNotAcceptableTypeCast), "Expected data type byte array.");
        }

        var rawValue = (byte[])value;
        int dataSize = rawValue.Length;

        // Arrays longer than the field are rejected; e.g. size 64 with 5 bytes writes them
        // followed by 3 zero bytes.
        if (dataSize > size / TYPE_SIZE)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidArgument));
        }

        int paddingLength = (int)(size / TYPE_SIZE) - dataSize;

        // Serialize the byte array
        for (index = 0; index < dataSize; index++)
        {
            bitPacking.Buffer[bitPacking.Offset++] = rawValue[index];
        }

        for (index = 0; index < paddingLength; index++)
        {
            bitPacking.Buffer[bitPacking.Offset++] = 0x00;
        }
    }

    #endregion

    #region Deserialize

    public object GetIndexedValue(uint bitCount, ByteBuffer bitPacking, ushort dataTypeId)
    {
        int index = 0;

        bitPacking.Advance();

        // The result length comes from dataTypeId, not bitCount, so the caller passes the byte
        // count there.
        byte[] rawBytes = new byte[dataTypeId];

        // The limit is the space left after the offset.
        while (bitPacking.Offset < bitPacking.Buffer.Length && index < dataTypeId)
        {
            // If the buffer ends first, the remaining entries stay zero, so the array always has
            // dataTypeId bytes.
            rawBytes[index] = bitPacking.Buffer[bitPacking.Offset++];

            index++;
        }

        return rawBytes;
    }
    #endregion
}
