/*
 * Tests for the common data types: SystemId equality and text, reference identifiers built by
 * ReferenceIdentifierBuilder, text parsing by VariableTypeConverter, content equality of Value and
 * DeviceResponseStatus, and the exceptions and statuses that bad input produces. Each test builds
 * its own builder or converter, so no state passes between tests. Only the parse theory touches
 * the thread's culture, and it puts the caller's culture back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Xunit;

namespace Common.Tests
{
    public class DataTypeTests
    {
        /// <summary>
        /// Block part shared by every identifier here: block key 3 followed by block index 0. A new
        /// list is built on each call, so no two identifiers share one list instance.
        /// </summary>
        private static List<ReferenceIdentifierElement> Block3()
        {
            return new List<ReferenceIdentifierElement> { new ReferenceIdentifierElement(ItemTypeEnum.Block, 3), new ReferenceIdentifierElement(ItemTypeEnum.BlockIndex, 0) };
        }

        [Fact]
        public void SystemIdsAndBuiltReferenceIdentifiersCompareAndPrint()
        {
            var device = new SystemId("HART.Device-7");
            Assert.True(device == new SystemId("HART.Device-7"));
            // Equality is case-sensitive: the ids differ only in letter case and compare unequal.
            Assert.False(device.Equals(new SystemId("hart.device-7")));
            Assert.Equal("HART.Device-7", device.ToString());

            var builder = new ReferenceIdentifierBuilder();
            // The ValueArray with key 7 sits below the two-element block part, giving three
            // elements, and comes back as an IdedNonValueItemReferenceIdentifier.
            var array = builder.CreateReferenceIdentifier(Block3(), ItemTypeEnum.ValueArray, 7);
            // Appends index 2 and variable 11 to the array; the full string shows that a
            // (0:Elements) step is inserted between the array and the index.
            var element = builder.CreateIndexVariable(array, 2, 11);

            Assert.IsType<IdedNonValueItemReferenceIdentifier>(array);
            Assert.Equal("(3:Block).(0:BlockIndex).(7:ValueArray)", array.ToFullString());
            Assert.Equal("(3:Block).(0:BlockIndex).(7:ValueArray).(0:Elements).(2:Index).(11:Variable)", element.ToFullString());
            // The short form prints only the keys 3, 0, 7 and 2, leaving out the Elements step and
            // the variable key 11.
            Assert.Equal("3.0.7.2", element.ToString());
            // A second identifier with the same keys, built from scratch, is equal, so Equals
            // compares content rather than references.
            Assert.True(element.Equals(builder.CreateIndexVariable(builder.CreateReferenceIdentifier(Block3(), ItemTypeEnum.ValueArray, 7), 2, 11)));
            Assert.False(element.Equals(builder.CreateIndexVariable(array, 3, 11)));
        }

        [Fact]
        public void AppendedValueIdentifierKeepsOnlyTheParentsBlockPart()
        {
            var builder = new ReferenceIdentifierBuilder();
            var record = builder.CreateReferenceIdentifier(Block3(), ItemTypeEnum.Record, 9);

            // The parent's (9:Record) step is dropped, and the variable is placed directly under
            // the block part, as the expected string shows.
            var variable = builder.CreateValueAppendedReferenceIdentifier(record, ItemTypeEnum.Variable, 4);

            Assert.Equal("(3:Block).(0:BlockIndex).(4:Variable)", variable.ToFullString());
        }

        [Fact]
        public void IndexVariableNeedsAnArrayOrListParent()
        {
            var builder = new ReferenceIdentifierBuilder();
            var variable = builder.CreateReferenceIdentifier(Block3(), ItemTypeEnum.Variable, 4);

            // Assert.Throws matches the exact type, so a Variable parent must raise
            // System.Exception itself and not a subclass; a null parent raises
            // ArgumentNullException instead.
            Assert.Throws<Exception>(() => builder.CreateIndexVariable(variable, 1, 5));
            Assert.Throws<ArgumentNullException>(() => builder.CreateIndexVariable(null, 1, 5));
        }

        [Fact]
        public void SystemIdRefusesASlash()
        {
            // A slash anywhere in the id makes the constructor throw.
            Assert.Throws<InvalidOperationException>(() => new SystemId("net/device"));
        }

        /// <summary>
        /// Rows of type, byte size, input text and expected value; the size picks the CLR type. For
        /// example, Integer of size 2 gives int -300 and size 8 gives long, while UnsignedInteger
        /// of size 4 gives uint and size 8 gives ulong. Surrounding blanks are trimmed (" +INF ", "
        /// 12 "), unsigned types take a 0x prefix (0x1F gives 31), and Octet text is read as hex
        /// pairs of either case into bytes.
        /// </summary>
        public static IEnumerable<object[]> ParsedValues()
        {
            yield return new object[] { VariableTypeEnum.Float, 4u, " +INF ", float.PositiveInfinity };
            yield return new object[] { VariableTypeEnum.Float, 4u, "2.5", 2.5f };
            yield return new object[] { VariableTypeEnum.Double, 8u, "-0.125", -0.125d };
            yield return new object[] { VariableTypeEnum.Integer, 2u, "-300", -300 };
            yield return new object[] { VariableTypeEnum.Integer, 8u, "-3000000000", -3000000000L };
            yield return new object[] { VariableTypeEnum.UnsignedInteger, 4u, "0x1F", 31u };
            yield return new object[] { VariableTypeEnum.UnsignedInteger, 8u, "5000000000", 5000000000UL };
            yield return new object[] { VariableTypeEnum.Enumerated, 1u, " 12 ", 12u };
            yield return new object[] { VariableTypeEnum.TimeValue, 4u, "0x10", 16u };
            yield return new object[] { VariableTypeEnum.Ascii, 8u, "TAG 01", "TAG 01" };
            yield return new object[] { VariableTypeEnum.PackedAscii, 6u, "PACKED", "PACKED" };
            yield return new object[] { VariableTypeEnum.Boolean, 1u, "True", true };
            yield return new object[] { VariableTypeEnum.Octet, 2u, "0xB7a0", new byte[] { 0xB7, 0xA0 } };
            yield return new object[] { VariableTypeEnum.Duration, 8u, "01:02:03", new TimeSpan(1, 2, 3) };
            yield return new object[] { VariableTypeEnum.Date, 3u, "2024-02-29", new DateTime(2024, 2, 29) };
        }

        [Theory]
        [MemberData(nameof(ParsedValues))]
        public void ParseGivesTheTypedValue(VariableTypeEnum type, uint size, string text, object expected)
        {
            // Parsing of decimals, durations and dates follows the thread culture; the invariant
            // culture fixes it for this test, and the finally block restores the caller's culture
            // even when an assert fails.
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                var value = new VariableTypeConverter().Parse(type, size, text);

                // Checks that the size chose the expected CLR type, not only that the parsed value
                // is equal.
                Assert.IsType(expected.GetType(), value);
                Assert.Equal(expected, value);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ValuesOfParsedOctetsAndResponseStatusesCompareByContent()
        {
            var converter = new VariableTypeConverter();
            var quality = new DataQuality();
            // Two Values wrap separately parsed byte arrays with a null second argument and the
            // same quality object; equality and hash code follow the bytes, so a last byte of A1
            // instead of A0 makes them unequal.
            var octets = new Value(converter.Parse(VariableTypeEnum.Octet, 2, "0xB7A0"), null, quality);
            var again = new Value(converter.Parse(VariableTypeEnum.Octet, 2, "0xB7A0"), null, quality);
            Assert.False(octets.Equals(new Value(converter.Parse(VariableTypeEnum.Octet, 2, "0xB7A1"), null, quality)));
            Assert.True(octets.Equals(again));
            Assert.Equal(octets.GetHashCode(), again.GetHashCode());

            var code = new CommandResponseCode(16, ResponseCodeType.ModeError, "Access restricted", "");
            // The same response code with different numbers gives unequal statuses; a number with
            // the high bit set, 0x80002001, still gives equal hash codes for equal statuses.
            Assert.False(new DeviceResponseStatus(code, 0x2001).Equals(new DeviceResponseStatus(code, 0x2002)));
            Assert.Equal(new DeviceResponseStatus(code, 0x80002001).GetHashCode(), new DeviceResponseStatus(code, 0x80002001).GetHashCode());
        }

        [Fact]
        public void TextThatCannotBeParsedIsReported()
        {
            var converter = new VariableTypeConverter();

            // Each bad input maps to its own failure: non-numeric integer text gives
            // FormatException, a non-hex digit in octet text gives InvalidOperationException, and
            // an odd count of hex digits gives a StatusException whose type is Exception.
            Assert.Throws<FormatException>(() => converter.Parse(VariableTypeEnum.Integer, 4, "twelve"));
            Assert.Throws<InvalidOperationException>(() => converter.Parse(VariableTypeEnum.Octet, 1, "0G"));
            var oddDigits = Assert.Throws<StatusException>(() => converter.Parse(VariableTypeEnum.Octet, 1, "ABC"));
            Assert.Equal(StatusType.Exception, oddDigits.Status.StatusType);
            // A type the converter does not handle is reported as a failed Error status carrying
            // Fpi_value_not_supported, rather than as a framework exception.
            var unsupported = Assert.Throws<StatusException>(() => converter.Parse(VariableTypeEnum.Undefined, 1, "1"));
            Assert.Equal(ConfigurationStatusCode.Fpi_value_not_supported, unsupported.Status.StatusData);
            Assert.Equal(StatusType.Error, unsupported.Status.StatusType);
            Assert.False(unsupported.Status.IsSuccessful);
        }
    }
}
