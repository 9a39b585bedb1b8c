/*
 * Writes a string into a fixed-width field of size/8 bytes, one byte per character, and reads such
 * a field back as a string. The pad character given by a subclass fills unused bytes on writing;
 * reading stops at the first zero byte but always moves Offset past the whole field, and trims
 * trailing spaces when trimEnd is set.
 */
using System;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Fdi.Core;

public abstract class StringCodecBase : IIndexedValueAccessor
{
    private readonly char pad;
    private readonly bool trimStart;
    private readonly bool trimEnd;
    private const int TYPE_SIZE = 8;

    protected StringCodecBase(char pad, bool trimStart, bool trimEnd)
    {
        this.pad = pad;
        this.trimStart = trimStart;
        this.trimEnd = trimEnd;
    }
    #region Serialize

    public void SetIndexedValue(object value, uint size, ByteBuffer bitPacking)
    {
        int index;
        char[] rawValues;
        uint byteCount;

        bitPacking.Advance();
        // The width rounds down, so size 20 gives a 2-byte field.
        byteCount = size / TYPE_SIZE;

        if (bitPacking.Offset + byteCount > bitPacking.Buffer.Length)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidArgument));
        }

        //We expect a value of type string
        if (value.GetType() != typeof(string))
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ValueNotAcceptableTypeCast), "Expected data type char[].");
        }

        rawValues = value.ToString().ToCharArray();

        // Serialize the char array
        index = 0;
        while (index < byteCount)
        {
            // Each char keeps only its low 8 bits; longer strings are cut to the field and shorter
            // ones filled with pad, e.g. "AB" in 32 bits with pad '\0' writes A, B, 0, 0.
            bitPacking.Buffer[bitPacking.Offset++] = (byte)(index < rawValues.Length ? rawValues[index] : pad);
            index++;
        }
    }

    #endregion

    #region Deserialize

    public object GetIndexedValue(uint bitCount, ByteBuffer bitPacking, ushort dataTypeId)
    {
        int index;
        string encodingValue = string.Empty;
        char[] rawValues = null;

        bitPacking.Advance();

        if (bitPacking.Offset + (bitCount / TYPE_SIZE) > bitPacking.Buffer.Length)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidArgument));
        }

        rawValues = new char[(int)(bitCount / TYPE_SIZE) + 1];
        index = 0;
        for (index = 0; index < (bitCount / TYPE_SIZE); index++)
        {
            rawValues[index] = (char)bitPacking.Buffer[bitPacking.Offset + index];

            if (rawValues[index] == 0)
            {
                rawValues[index] = '\0';
                break;
            }
        }

        // Example: bytes H, i, 0, x in a 32-bit field give "Hi" and Offset still moves by 4.
        bitPacking.Offset += (int)(bitCount / TYPE_SIZE);
        encodingValue = new string(rawValues, 0, index);

        if (this.trimEnd)
        {
            encodingValue = encodingValue.TrimEnd(' ');
        }

        return encodingValue;
    }
    #endregion
}
