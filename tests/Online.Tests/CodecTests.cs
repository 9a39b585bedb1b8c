/*
 * Checks the HART value codecs by writing values into a ByteBuffer and comparing the exact bytes.
 * It then reads them back from a new buffer over the same bytes. Sizes are given in bits. Each
 * write advances the buffer's Offset, so consecutive calls fill consecutive fields, and reads
 * advance the reply buffer the same way. A refused value surfaces as a StatusException, and Code
 * turns it into a ConfigurationStatusCode so each refusal can be matched to its exact reason.
 */
using System;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Xunit;

namespace Online.Tests
{
    /// <summary>HART values packed into and read from a message buffer by the codecs.</summary>
    public class CodecTests
    {
        // Tag "PT-301", descriptor "SIM PRESSURE" and date 15 June 2024 as the HART device holds them:
        // packed ASCII (6 bits a character, 4 characters in 3 bytes, space-padded), the date as day,
        // month, years since 1900.
        private static readonly byte[] Command18Data =
        {
            0x41, 0x4B, 0x73, 0xC3, 0x18, 0x20,
            0x4C, 0x93, 0x60, 0x41, 0x21, 0x53, 0x4D, 0x54, 0x85, 0x82, 0x08, 0x20,
            0x0F, 0x06, 0x7C,
        };

        /// <summary>
        /// Reads the reason out of the exception's status data for comparison with the expected
        /// code.
        /// </summary>
        private static ConfigurationStatusCode Code(StatusException e) => (ConfigurationStatusCode)e.Status.StatusData;

        [Fact]
        public void TagDescriptorAndDateOfCommand18PackAndUnpackAsTheDeviceHoldsThem()
        {
            var buffer = new ByteBuffer(new byte[Command18Data.Length]);
            // Sizes count characters of 8 bits. Packed at 6 bits, 8 characters take 6 bytes and 16
            // take 12; with the 3 date bytes they fill the 21-byte array exactly. "PT-301" is
            // shorter than its field and gets space padding.
            new Base64Codec().SetIndexedValue("PT-301", 8 * 8, buffer);
            new Base64Codec().SetIndexedValue("SIM PRESSURE", 16 * 8, buffer);
            new DateTimeCodec().SetIndexedValue(new DateTime(2024, 6, 15), 24, buffer);

            Assert.Equal(Command18Data, buffer.Buffer);
            // The final Offset shows each write advanced by its packed length, not by its nominal
            // 64 or 128 bits.
            Assert.Equal(Command18Data.Length, buffer.Offset);

            var reply = new ByteBuffer((byte[])Command18Data.Clone());
            // The padding comes back with the text: 8 characters, the last two spaces.
            Assert.Equal("PT-301  ", new Base64Codec().GetIndexedValue(8 * 8, reply, 0));
            Assert.Equal("SIM PRESSURE    ", new Base64Codec().GetIndexedValue(16 * 8, reply, 0));
            // The date bytes are 15, 6 and 124, the last being 2024 minus 1900.
            Assert.Equal(new DateTime(2024, 6, 15), new DateTimeCodec().GetIndexedValue(24, reply, 0));
        }

        [Fact]
        public void PackedAsciiTakesOnlyItsCharacterSetAndRoundsPartialGroupsUp()
        {
            // '@' to '_' are the codes 0 to 31, ' ' to '?' the codes 32 to 63; 5 characters take 4 bytes.
            var buffer = new ByteBuffer(new byte[4]);
            // '@'=0, '_'=31, ' '=32, '?'=63 and 'A'=1 as 6-bit groups 000000 011111 100000 111111
            // 000001 make 00000001 11111000 00111111 00000100. The 30 bits round up to 4 bytes,
            // and the last two bits are zero.
            new Base64Codec().SetIndexedValue("@_ ?A", 5 * 8, buffer);
            Assert.Equal(new byte[] { 0x01, 0xF8, 0x3F, 0x04 }, buffer.Buffer);
            Assert.Equal("@_ ?A", new Base64Codec().GetIndexedValue(5 * 8, new ByteBuffer(buffer.Buffer), 0));

            // Lower case has no packed code.
            var e = Assert.Throws<StatusException>(() => new Base64Codec().SetIndexedValue("pt-301", 8 * 8, new ByteBuffer(new byte[6])));
            Assert.Equal(ConfigurationStatusCode.ValueOutOfRange, Code(e));

            // No room: nothing is written.
            var small = new ByteBuffer(new byte[5]);
            e = Assert.Throws<StatusException>(() => new Base64Codec().SetIndexedValue("PT-301", 8 * 8, small));
            Assert.Equal(ConfigurationStatusCode.BufferTooSmall, Code(e));
            // The buffer stays all zero, so the room check happens before any byte is written.
            Assert.Equal(new byte[5], small.Buffer);
        }

        [Fact]
        public void HartDatesBeforeNineteenHundredNoDateAndInvalidBytes()
        {
            var buffer = new ByteBuffer(new byte[6]);
            // 1850 is before 1900, so the year byte is 0 while day 2 and month 3 are kept.
            new DateTimeCodec().SetIndexedValue(new DateTime(1850, 3, 2), 24, buffer);
            // A null date writes three zero bytes, right after the first date.
            new DateTimeCodec().SetIndexedValue(null, 24, buffer);
            Assert.Equal(new byte[] { 2, 3, 0, 0, 0, 0 }, buffer.Buffer);

            // Month 13 is no date.
            Assert.Null(new DateTimeCodec().GetIndexedValue(24, new ByteBuffer(new byte[] { 1, 13, 100 }), 0));

            // A string is refused even when it holds a date; only DateTime values and null are
            // shown to be accepted.
            var e = Assert.Throws<StatusException>(() => new DateTimeCodec().SetIndexedValue("2024-06-15", 24, new ByteBuffer(new byte[3])));
            Assert.Equal(ConfigurationStatusCode.InvalidDataType, Code(e));
        }

        [Fact]
        public void TimeOfDayAndDaysSince1984AreWrittenHighByteFirst()
        {
            var buffer = new ByteBuffer(new byte[6]);
            // The 48 bits are 4 bytes of milliseconds since midnight, then 2 bytes of days since 1
            // January 1984. 13:45:30.250 is 13·3600000 + 45·60000 + 30250 = 49530250 ms =
            // 0x02F3C58A, and 14776 days is 0x39B8.
            new DateTimeCodec2().SetIndexedValue(new DateTime(2024, 6, 15, 13, 45, 30, 250), 48, buffer);
            // 49530250 ms of the day, 14776 days since 1 January 1984.
            Assert.Equal(new byte[] { 0x02, 0xF3, 0xC5, 0x8A, 0x39, 0xB8 }, buffer.Buffer);
            Assert.Equal(new DateTime(2024, 6, 15, 13, 45, 30, 250), new DateTimeCodec2().GetIndexedValue(48, new ByteBuffer(buffer.Buffer), 0));

            // Only the low 28 bits of the time count.
            var masked = new byte[] { 0xF2, 0xF3, 0xC5, 0x8A, 0x39, 0xB8 };
            // 0xF2 differs from 0x02 only above bit 27, which the reader masks off, so the same
            // time comes back.
            Assert.Equal(new DateTime(2024, 6, 15, 13, 45, 30, 250), new DateTimeCodec2().GetIndexedValue(48, new ByteBuffer(masked), 0));

            // An integer is refused even when it is the right millisecond count.
            var e = Assert.Throws<StatusException>(() => new DateTimeCodec2().SetIndexedValue(49530250, 48, new ByteBuffer(new byte[6])));
            Assert.Equal(ConfigurationStatusCode.WrongObjectType, Code(e));
        }

        [Fact]
        public void BitFieldsPackMostSignificantBitFirstAcrossBytes()
        {
            var buffer = new ByteBuffer(new byte[3]);
            var codec = new BitFieldCodec();
            codec.SetIndexedValue(5u, 3, buffer);     // 101
            codec.SetIndexedValue(0x55u, 7, buffer);  // 1010101
            codec.SetIndexedValue(0xFFu, 6, buffer);  // wider than 6 bits: 111111
            // 101, 1010101 and 111111 joined give 10110101 01111111, that is 0xB5 0x7F. The 16
            // bits end on a byte boundary, so Offset is 2 and the third byte stays 0.
            Assert.Equal(new byte[] { 0xB5, 0x7F, 0x00 }, buffer.Buffer);
            Assert.Equal(2, buffer.Offset);

            var reply = new ByteBuffer(buffer.Buffer);
            // Reading 3 bits gives 5 back and leaves the position inside the first byte.
            Assert.Equal(5ul, codec.GetIndexedValue(3, reply, 0));
            // A partly read byte is left whole before the next whole-byte value.
            reply.Advance();
            Assert.Equal(1, reply.Offset);
            // After Advance, the next 8 bits are the whole second byte, 0x7F, not bits spanning
            // bytes 0 and 1.
            Assert.Equal(0x7Ful, codec.GetIndexedValue(8, reply, 0));

            // A 16-bit field is refused with InvalidArgument here.
            var e = Assert.Throws<StatusException>(() => codec.SetIndexedValue(1u, 16, new ByteBuffer(new byte[1])));
            Assert.Equal(ConfigurationStatusCode.InvalidArgument, Code(e));
        }

        [Fact]
        public void PaddedStringsAreCutOrPaddedToTheirFieldAndReadBackUnpadded()
        {
            var buffer = new ByteBuffer(new byte[10]);
            new PaddedStringCodec().SetIndexedValue("AB", 4 * 8, buffer);
            new ZeroPaddedStringCodec().SetIndexedValue("CD", 4 * 8, buffer);
            new PaddedStringCodec().SetIndexedValue("EFGH", 2 * 8, buffer);
            // "AB" is padded with two spaces and "CD" with two zero bytes to fill their 4-byte
            // fields, while "EFGH" is cut to its 2-byte field.
            Assert.Equal(new byte[] { (byte)'A', (byte)'B', 0x20, 0x20, (byte)'C', (byte)'D', 0, 0, (byte)'E', (byte)'F' }, buffer.Buffer);

            var reply = new ByteBuffer(buffer.Buffer);
            // Trailing spaces are dropped on reading.
            Assert.Equal("AB", new PaddedStringCodec().GetIndexedValue(4 * 8, reply, 0));
            // The text ends at the first zero; the whole field is passed.
            Assert.Equal("CD", new ZeroPaddedStringCodec().GetIndexedValue(4 * 8, reply, 0));
            // Two 4-byte fields were read, so the offset is 8 even though "CD" used only 2 bytes.
            Assert.Equal(8, reply.Offset);

            // An int is not converted to text.
            var e = Assert.Throws<StatusException>(() => new PaddedStringCodec().SetIndexedValue(42, 4 * 8, new ByteBuffer(new byte[4])));
            Assert.Equal(ConfigurationStatusCode.ValueNotAcceptableTypeCast, Code(e));
        }

        [Fact]
        public void ByteSizedValuesAndArrays()
        {
            var buffer = new ByteBuffer(new byte[7]);
            new BooleanCodec().SetIndexedValue(true, 8, buffer);
            new ConstantByteCodec().SetIndexedValue(true, 8, buffer);
            new ByteCodec().SetValue(200, buffer);
            new ByteArrayCodec().SetIndexedValue(new byte[] { 0x1A, 0x5E }, 4 * 8, buffer);
            // Boolean true writes 1 and ConstantByte true writes 0xFF. SetValue needs no size. The
            // 2-byte array fills its 4-byte field with two trailing zeros, 7 bytes in all.
            Assert.Equal(new byte[] { 1, 0xFF, 200, 0x1A, 0x5E, 0, 0 }, buffer.Buffer);

            var reply = new ByteBuffer(buffer.Buffer);
            Assert.Equal(true, new BooleanCodec().GetIndexedValue(8, reply, 0));
            Assert.Equal(true, new ConstantByteCodec().GetIndexedValue(8, reply, 0));
            Assert.Equal(200, new ByteCodec().GetValue(reply));
            // The whole 4-byte field, padding zeros included, is returned from offset 3.
            Assert.Equal(new byte[] { 0x1A, 0x5E, 0, 0 }, new ByteArrayCodec().GetIndexedValue(4 * 8, reply, 4));
            // An array running past the reply's end is read as far as the reply goes.
            Assert.Equal(new byte[] { 0x5E, 0, 0, 0 }, new ByteArrayCodec().GetIndexedValue(4 * 8, new ByteBuffer(buffer.Buffer) { Offset = 4 }, 4));

            // A constant byte other than 0 and its marker is no boolean; a byte holds up to 255;
            // an array longer than its field is refused; no room for a byte.
            var e = Assert.Throws<StatusException>(() => new ConstantByteCodec().GetIndexedValue(8, new ByteBuffer(new byte[] { 1 }), 0));
            // 1 is neither 0 nor 0xFF, so it is refused.
            Assert.Equal(ConfigurationStatusCode.InvalidValue, Code(e));
            e = Assert.Throws<StatusException>(() => new ByteCodec().SetValue(256, new ByteBuffer(new byte[1])));
            // 256 is one more than a byte holds.
            Assert.Equal(ConfigurationStatusCode.ValueOutOfRange, Code(e));
            e = Assert.Throws<StatusException>(() => new ByteArrayCodec().SetIndexedValue(new byte[3], 2 * 8, new ByteBuffer(new byte[3])));
            // 3 bytes don't fit a 2-byte field.
            Assert.Equal(ConfigurationStatusCode.InvalidArgument, Code(e));
            e = Assert.Throws<StatusException>(() => new ByteCodec().SetValue(1, new ByteBuffer(new byte[0])));
            // An empty buffer gives BufferOverflow here, where packed ASCII without room gives
            // BufferTooSmall.
            Assert.Equal(ConfigurationStatusCode.BufferOverflow, Code(e));
        }
    }
}
