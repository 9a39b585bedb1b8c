/*
 * Stores a boolean as one whole byte, 1 or 0, at the buffer's Offset and reads it back, treating
 * any nonzero byte as true.
 */
using System;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Fdi.Core;

public class BooleanCodec : IScalarCodec, IIndexedValueAccessor
{
    private const int TYPE_SIZE = 8;
    #region Serialize

    public void SetIndexedValue(object value, uint bitCount, ByteBuffer bitPacking)
    {
        // bitCount only sets how much space must be free; exactly one byte is written whatever its
        // value.
        uint byteCount = bitCount / TYPE_SIZE;

        if (bitCount % TYPE_SIZE != 0)
        {
            byteCount++;
        }

        if (bitPacking.Offset + byteCount > bitPacking.Buffer.Length)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidArgument));
        }

        byte rawValue = (Convert.ToBoolean(value)) ? (byte)1 : (byte)0;
        // Offset moves by one byte and the bit position in Length is left as it is.
        bitPacking.Buffer[bitPacking.Offset++] = rawValue;
    }

    #endregion

    #region Deserialize

    public object GetIndexedValue(uint bitCount, ByteBuffer bitPacking, ushort dataTypeId)
    {
        uint byteCount = bitCount / TYPE_SIZE;

        if (bitCount % TYPE_SIZE != 0)
        {
            byteCount++;
        }

        if (bitPacking.Offset + byteCount > bitPacking.Buffer.Length)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidArgument), $"{bitPacking.Buffer}");
        }

        byte rawValue = bitPacking.Buffer[bitPacking.Offset++];
        return rawValue != 0;
    }

    #endregion
}
