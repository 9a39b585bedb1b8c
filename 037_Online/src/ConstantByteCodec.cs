/*
 * Encodes a boolean as one byte holding either zero or a configured true value, 255 unless the
 * constructor is given another, and on reading accepts only those two bytes.
 */
using System;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Fdi.Core;

public class ConstantByteCodec : IScalarCodec, IIndexedValueAccessor
{
    private readonly byte trueValue;
    private const int TYPE_SIZE = 8;

    public ConstantByteCodec(byte trueValue = 255)
    {
        this.trueValue = trueValue;
    }

    #region Serialize
    public void SetIndexedValue(object value, uint bitCount, ByteBuffer bitPacking)
    {
        // bitCount only sets the free space required; one byte is written.
        uint byteCount = bitCount / TYPE_SIZE;

        if (bitCount % TYPE_SIZE != 0)
        {
            byteCount++;
        }

        if (bitPacking.Offset + byteCount > bitPacking.Buffer.Length)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidArgument));
        }

        // Convert.ToBoolean decides truth, so numeric nonzero values also store the configured
        // byte.
        bitPacking.Buffer[bitPacking.Offset++] = Convert.ToBoolean(value) ? this.trueValue : (byte)0;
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

        // Offset moves past the byte before it is checked, so a rejected byte is already consumed
        // when the exception is thrown.
        byte rawValue = bitPacking.Buffer[bitPacking.Offset++];

        // only zero or the configured value are accepted
        if (rawValue != 0 && rawValue != this.trueValue)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidValue), $"{rawValue}");
        }

        return rawValue == this.trueValue;
    }
    #endregion
}
