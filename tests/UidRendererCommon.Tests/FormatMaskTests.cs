/*
 * Tests how printf-style format specifiers are turned into the width, precision, .NET format and
 * mask character that arithmetic parameters are shown and checked with. Each test makes a fresh
 * helper over its own ListLogger. Where a specifier or value cannot be used, the tests expect a
 * null format and log entries rather than an exception. The last test covers the static view-side
 * translators, which take the specifier without its leading percent sign, except
 * DisplayFormatHelper.
 */
using System.Text.RegularExpressions;
using Velledex.DeviceUI.UidRenderer.Common.Helpers;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.View.Helpers;
using Velledex.CCS.Common.Data;
using Xunit;

namespace UidRendererCommon.Tests
{
    /// <summary>
    /// EDD (printf-style) format specifiers of arithmetic parameters turned into the .NET formats
    /// and edit masks the renderer shows and checks values with.
    /// </summary>
    public class FormatMaskTests
    {
        [Fact]
        public void FloatSpecifierGivesWidthPrecisionAndDotNetFormat()
        {
            var helper = new ArithmeticMaskFormatHelper(new ListLogger(), null);

            // The width 8 comes from before the dot and the precision 3 from after it, and the
            // letter f becomes "F" with that precision appended, giving "F3".
            var parts = helper.GetFormatParts(ArithmeticValueType.Double, "%8.3f", 4);

            Assert.Equal(8, parts.MaskWidth);
            Assert.Equal(3, parts.MaskPrecision);
            Assert.Equal("F3", parts.DotNetFormat);
            // This shows the result is a working .NET format: under the invariant culture, 12.3456
            // rounded to three decimals is "12.346".
            Assert.Equal("12.346", 12.3456.ToString(parts.DotNetFormat, System.Globalization.CultureInfo.InvariantCulture));
        }

        [Fact]
        public void HexSpecifierKeepsThePrefixedUnderlyingFormat()
        {
            var helper = new ArithmeticMaskFormatHelper(new ListLogger(), null);

            // The '#' flag stays in front of the underlying letter as "#X", while the "04" width
            // becomes a mask width of 4.
            var parts = helper.GetFormatParts(ArithmeticValueType.Unsigned, "%#04X", 2);

            Assert.Equal("#X", parts.UnderLyingFormat);
            Assert.Equal(4, parts.MaskWidth);
            // The mask character is compared upper-cased, so either case of x passes.
            Assert.Equal('X', char.ToUpperInvariant(parts.MaskTypeChar));
        }

        [Fact]
        public void WithoutSpecifierTheValueTypeDefaultIsUsed()
        {
            var helper = new ArithmeticMaskFormatHelper(new ListLogger(), null);

            // With no specifier, the Int default applies: a width of 20 and a "D" format carrying
            // the mask's own precision, which must still round-trip 42.
            var parts = helper.GetFormatParts(ArithmeticValueType.Int);

            Assert.Equal(ArithmeticValueType.Int, parts.FormatType);
            Assert.Equal(20, parts.MaskWidth);
            Assert.Equal($"D{parts.MaskPrecision}", parts.DotNetFormat);
            Assert.Equal(42, int.Parse(42.ToString(parts.DotNetFormat)));
        }

        [Fact]
        public void UnreadableSpecifierIsLoggedNotThrown()
        {
            var logger = new ListLogger();
            var helper = new ArithmeticMaskFormatHelper(logger, null);

            // 'q' is no conversion letter, so the format stays null and the failure is logged.
            var parts = helper.GetFormatParts(ArithmeticValueType.Double, "%8.3q", 4);

            Assert.Null(parts.DotNetFormat);
            Assert.NotEmpty(logger.Entries);
        }

        [Fact]
        public void PrintfLetterBecomesTheDotNetFormatOfTheValueType()
        {
            var helper = new FormatSpecifierMaskHelper(new ListLogger(), null);

            Assert.Equal("X", helper.FromAnsiToDotNet("x", 255));
            Assert.Equal("X", helper.FromAnsiToDotNet("x", (ushort)255));
        }

        [Fact]
        public void HexOfAFloatingValueHasNoDotNetFormat()
        {
            var helper = new FormatSpecifierMaskHelper(new ListLogger(), null);

            // A null value gives no format even for a decimal letter.
            Assert.Null(helper.FromAnsiToDotNet("X", 1.5));
            Assert.Null(helper.FromAnsiToDotNet("d", null));
        }

        [Fact]
        public void StringOrCharLetterHasNoDotNetFormat()
        {
            var helper = new FormatSpecifierMaskHelper(new ListLogger(), null);

            Assert.Null(helper.FromAnsiToDotNet("s", 255));
            Assert.Null(helper.FromAnsiToDotNet("c", (ushort)65));
        }

        [Fact]
        public void DotNetMaskIsCheckedAgainstTheValue()
        {
            var logger = new ListLogger();
            var helper = new FormatSpecifierMaskHelper(logger, null);

            Assert.True(helper.IsDotNetFormatMaskValid("F2", 1.5));
            Assert.False(helper.IsDotNetFormatMaskValid("X", 1.5));
            Assert.False(helper.IsDotNetFormatMaskValid("F2", "text"));
            Assert.False(helper.IsDotNetFormatMaskValid("F2", null));
            // Of the three rejected masks, only two leave a log entry, so not every rejection is
            // logged.
            Assert.Equal(2, logger.Entries.Count);
        }

        [Fact]
        public void ViewHelpersTranslateLongUnsignedNumberAndPercentFormats()
        {
            // The long modifier 'l' with the unsigned letter 'u' yields the same mask as a plain
            // decimal of the same width.
            Assert.Equal(FormatHelper.ConvertToMask("8d"), FormatHelper.ConvertToMask("8lu"));
            Assert.Equal("N2", FormatHelper.TranslateNumericFormatToDOTNET("8.2n", ArithmeticValueType.Double));
            Assert.Equal("F2", new DisplayFormatHelper("%6.2f", VariableTypeEnum.Float).DisplayFormat);
        }
    }
}
