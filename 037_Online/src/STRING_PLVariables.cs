/*
 * Packs strings into six bits per character, four characters to three bytes, and unpacks them
 * again, reading and writing at the current offset of a ByteBuffer. SetIndexedValue checks that
 * the value is a string, packs it with EncodeAscii and copies the bytes into the stream.
 * GetIndexedValue copies the packed bytes out of the stream and rebuilds the string with
 * DecodeAscii. In both directions the bit length divided by eight is the character count, and the
 * packed byte count is derived from that.
 */
using System;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Fdi.Core;

public class Base64Codec : StringBase, IIndexedValueAccessor {
    /// <summary>
    /// Define bit size of each byte
    /// </summary>
    private const int BITS_PER_BYTE = 8;

    /// <summary>
    /// Only an exact string is accepted; the length is checked before any byte is copied, so on
    /// failure nothing is written and the offset stays where it was.
    /// </summary>
    public void SetIndexedValue(object value, uint bitLength, ByteBuffer stream) {
        byte[] buffer = null;
        uint byteCount = 0;
        int copyIndex = 0;

        stream.Advance();

        // This is a character count, not a packed byte count; for example, 64 bits give 8
        // characters, which pack into 6 bytes.
        uint byteLength = bitLength / BITS_PER_BYTE;

        if (value.GetType() != typeof(string)) {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidValueType));
        }

        buffer = EncodeAscii((string)value, byteLength);
        byteCount = (uint)buffer.Length;

        if ((stream.Offset + byteCount) > stream.Buffer.Length) {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.BufferTooSmall));
        }

        for (copyIndex = 0; copyIndex < byteCount; copyIndex++) {
            stream.Buffer[stream.Offset++] = buffer[copyIndex];
        }
    }

    public object GetIndexedValue(uint bitLength, ByteBuffer stream, ushort total_len) {
        byte[] buffer = null;
        int bufferIndex = default(int);
        uint byteCount = 0;

        stream.Advance();

        uint byteLength = bitLength / BITS_PER_BYTE;
        //Calculate size of final buffer, taking remainders into account.
        byteCount = byteLength * 3 / 4;

        if ((byteLength * 3 % 4) != 0) {
            byteCount++;
        }

        // The stream must hold the whole packed field before it is read, so a short buffer throws
        // instead of reading past the end.
        if ((stream.Offset + byteCount) > stream.Buffer.Length) {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.BufferTooSmall));
        }

        buffer = new byte[byteCount];

        for (bufferIndex = 0; bufferIndex < byteCount; bufferIndex++) {
            buffer[bufferIndex] = stream.Buffer[stream.Offset++];
        }
        return DecodeAscii(buffer, byteLength);
    }

    /// <summary>
    /// Writes exactly byteLength characters, cutting a longer value short and padding a shorter one
    /// with spaces.
    /// </summary>
    private byte[] EncodeAscii(string value, uint byteLength) {
        byte[] buffer = null;
        int bufferIndex = default(int);
        byte work = default(byte);
        int remainder = default(int);

        uint asciiLength = byteLength * 3 / 4;
        if ((byteLength * 3 % 4) != 0) {
            asciiLength++;
        }

        //Create our initial buffer.
        buffer = new byte[asciiLength];

        bufferIndex = 0;
        for (int byteIndex = 0; byteIndex < byteLength; byteIndex++) {
            // Characters past the end of the value are padded with spaces.
            if (byteIndex < value.Length)
                work = (byte)value[byteIndex];
            else
                work = 0x20;

            // Codes 64 to 95 (capitals and some punctuation) map to 0 to 31, while 32 to 63 keep
            // their value, so every accepted character fits in six bits; lowercase letters stay
            // above 63 and throw.
            if (work >= 64 && work <= 95)
                work -= 64;

            if (work > 63)
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ValueOutOfRange), "Packed ascii value is out of range");

            // Each group of four 6-bit values fills three bytes: case 0 starts a byte, and cases 1
            // and 2 finish the current byte and start the next, while case 3 finishes it and moves
            // on.
            remainder = byteIndex % 4;
            switch (remainder) {
                case 0: {
                        buffer[bufferIndex] = (byte)(work << 2);
                    }
                    break;
                case 1: {
                        buffer[bufferIndex++] |= (byte)(work >> 4);
                        buffer[bufferIndex] = (byte)((work & 15) << 4);
                    }
                    break;
                case 2: {
                        buffer[bufferIndex++] |= (byte)((work & 60) >> 2);
                        buffer[bufferIndex] = (byte)((work & 3) << 6);
                    }
                    break;
                case 3: {
                        buffer[bufferIndex++] |= (byte)(work & 63);
                    }
                    break;
            }
        }

        return buffer;
    }

    /// <summary>
    /// Reads the same bit positions as EncodeAscii, in the same order, and returns exactly
    /// byteLength characters.
    /// </summary>
    private string DecodeAscii(byte[] value, uint byteLength) {
        byte bChar = default(byte);
        int remainder = default(int);
        char[] asciiChars = null;

        uint bufferIndex = 0;
        int asciiIndex = 0;

        //Length of buffer passed in is not the max length.
        asciiChars = new char[byteLength];

        for (asciiIndex = 0; asciiIndex < byteLength; asciiIndex++) {
            remainder = asciiIndex % 4;

            switch (remainder) {
                case 0: {
                        bChar = (byte)(value[bufferIndex] >> 2);
                    }
                    break;
                case 1: {
                        bChar = (byte)((value[bufferIndex++] & 3) << 4);
                        bChar |= (byte)((value[bufferIndex] & 240) >> 4);
                    }
                    break;
                case 2: {
                        bChar = (byte)((value[bufferIndex++] & 15) << 2);
                        bChar |= (byte)((value[bufferIndex] & 192) >> 6);
                    }
                    break;
                case 3: {
                        bChar = (byte)(value[bufferIndex++] & 63);
                    }
                    break;
            }

            // Undoes the encode mapping, so a packed 1 becomes 'A' (65), while a packed 32 stays a
            // space.
            if (bChar < 32)
                bChar += 64;

            asciiChars[asciiIndex] = (char)bChar;
        }


        return new string(asciiChars);
    }
}

public class Base64Variant : StringCodecBase, IComParameterWrite, IIndexedValueAccessor {
    public Base64Variant(char padChar, bool trimPad) : base(padChar, trimPad, false) { }
}
