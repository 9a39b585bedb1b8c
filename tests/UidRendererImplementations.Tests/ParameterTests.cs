/*
 * Checks the parameter view models the renderer builds for each variable type against a fake
 * device node. Each test sets attributes on a FakeParameterNode, has the renderer create the typed
 * view model, publishes a device value through Renderer.Publish, and then edits through
 * InvokeActionsAndWriteAsync. The node's WrittenValues list records what reached the device: an
 * empty list means the edit was refused, and one element means it was written once. Attributes are
 * set before CreateAsync, and the last test shows that a later change counts only after the
 * attribute is fetched again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.BitEnumeration;
using Velledex.CCS.Common.Data.Enumeration;
using Velledex.DeviceUI.UidRenderer.Common.Behaviors;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Resources;
using Xunit;

namespace UidRendererImplementations.Tests
{
    /// <summary>
    /// The parameter view model the renderer makes for each data type: what it shows of the
    /// device's value, which edits it refuses, and that an accepted edit is written to the device.
    /// </summary>
    public class ParameterTests
    {
        /// <summary>
        /// Builds a fresh node of the given type; the name and label default to an upper range
        /// value, so arithmetic tests need only pass the type.
        /// </summary>
        private static FakeParameterNode Node(VariableTypeEnum type, string name = "PV_UPPER", string label = "Upper range value") => new FakeParameterNode(name, label, type);

        [Fact]
        public async Task IntegerShowsItsValueRefusesAnEditOutOfRangeAndWritesAnEditInRange()
        {
            var renderer = new Renderer();
            var node = Node(VariableTypeEnum.Integer);
            // The node supplies printf-style formats and the view model turns them into .NET
            // masks, so "%4d" must still show 42 as "42" with no padding.
            node.Attributes["DisplayFormat"] = "%4d";
            node.Attributes["ListOfRanges"] = new List<MinMaxPair> { new MinMaxPair(0, 100) };
            var parameter = await renderer.CreateAsync<IntegerArithmeticParameterViewModel>(node);
            // Publishes 42 as the device's value, inside the single range 0 to 100.
            Renderer.Publish(parameter, node, 42);

            Assert.Equal(ArithmeticValueType.Int, parameter.ArithmeticValueType);
            Assert.Equal("42", ((int)parameter.Value.Data).ToString(parameter.DisplayMaskFormat, CultureInfo.InvariantCulture));

            // 150 lies above the maximum of 100, so the edit is refused: nothing is written, the
            // value is flagged invalid while its data stays 42, and the balloon names the range in
            // the "[min] - [max]" form.
            await parameter.InvokeActionsAndWriteAsync(150);
            Assert.Empty(node.WrittenValues);
            Assert.False(parameter.Value.IsValid);
            Assert.Equal(42, parameter.Value.Data);
            Assert.Contains("[0] - [100]", parameter.PopupBalloonInfoData.BalloonMessage);

            // 57 lies within 0 to 100, so it is written once and the value is valid again, which
            // shows that a refusal does not stick.
            await parameter.InvokeActionsAndWriteAsync(57);
            Assert.Equal(new object[] { 57 }, node.WrittenValues);
            Assert.True(parameter.Value.IsValid);
        }

        [Fact]
        public async Task FloatShowsItsValueInTheDisplayFormatAndWritesOnlyEditsWithinItsRange()
        {
            var renderer = new Renderer();
            var node = Node(VariableTypeEnum.Float);
            // Display and edit formats are kept apart: "%.2f" gives two decimals for showing,
            // while the edit format "%8.3f" gives a mask precision of 3.
            node.Attributes["DisplayFormat"] = "%.2f";
            node.Attributes["EditFormat"] = "%8.3f";
            node.Attributes["ListOfRanges"] = new List<MinMaxPair> { new MinMaxPair(-10.0f, 100.0f) };
            var parameter = await renderer.CreateAsync<FloatArithmeticParameterViewModel>(node);
            Renderer.Publish(parameter, node, 12.345f);

            // 12.345f rounds to "12.35" under the two-decimal display mask.
            Assert.Equal("12.35", ((float)parameter.Value.Data).ToString(parameter.DisplayMaskFormat, CultureInfo.InvariantCulture));
            Assert.Equal(3, parameter.FormatMaskParts.MaskPrecision);
            Assert.Equal(-10.0, Convert.ToDouble(parameter.MinMax.MinValue));
            Assert.Equal(100.0, Convert.ToDouble(parameter.MinMax.MaxValue));

            // 150.5 exceeds the maximum of 100, so nothing is written and the data keeps 12.345.
            await parameter.InvokeActionsAndWriteAsync(150.5f);
            Assert.Empty(node.WrittenValues);
            Assert.Equal(12.345f, parameter.Value.Data);

            await parameter.InvokeActionsAndWriteAsync(99.5f);
            Assert.Equal(new object[] { 99.5f }, node.WrittenValues);
        }

        [Fact]
        public async Task EnumeratedShowsTheItemOfItsValueAndWritesTheChosenValue()
        {
            var renderer = new Renderer();
            var node = Node(VariableTypeEnum.Enumerated, "PV_UNIT", "PV unit");
            // Each item pairs a raw value with its description: 7 is "bar" and 12 is "kPa".
            var items = new List<EnumeratedItem> { new EnumeratedItem(7, "bar", null), new EnumeratedItem(12, "kPa", null) };
            node.Attributes["EnumeratedItemSet"] = items;
            node.Attributes["EnumeratedItemValue"] = items[1];
            var parameter = await renderer.CreateAsync<EnumeratedParameterViewModel>(node);
            Renderer.Publish(parameter, node, 12u);

            // The shown item is checked only after EnumeratedItemValue is fetched; the node holds
            // items[1], the "kPa" item, which matches the published 12.
            await parameter.EnumeratedItemValue.GetDataAsync(false);
            Assert.Equal("kPa", ((EnumeratedItem)parameter.EnumeratedItemValue.Data).Description);

            // Choosing the "bar" item writes its raw value 7u, not the item itself.
            await parameter.InvokeActionsAndWriteAsync(7u);
            Assert.Equal(new object[] { 7u }, node.WrittenValues);
        }

        [Fact]
        public async Task BitEnumeratedShowsOnlyTheItemOfItsDisplayBit()
        {
            var renderer = new Renderer();
            var node = Node(VariableTypeEnum.BitEnumerated, "DEVICE_STATUS", "Device status");
            node.Attributes["BitEnumeratedItemSet"] = new List<BitEnumeratedItem>
            {
                new BitEnumeratedItem(0x01, "Primary variable out of limits", null, null, null),
                new BitEnumeratedItem(0x04, "Loop current saturated", null, null, null),
            };
            var parameter = await renderer.CreateAsync<BitEnumeratedParameterViewModel>(node);
            // The set is fetched first, so both items, 0x01 and 0x04, are in Data before the
            // display bit narrows it.
            await parameter.BitEnumeratedItemSet.GetDataAsync(false);
            Assert.Equal(2, ((IEnumerable<BitEnumeratedItem>)parameter.BitEnumeratedItemSet.Data).Count());

            // After bit 0x04 is chosen, Data holds only the item with that bit, and DisplayBit
            // reads back as 4.
            parameter.SetDisplayBit(0x04);

            var shown = Assert.Single(((IEnumerable<EnumeratedItem>)parameter.BitEnumeratedItemSet.Data));
            Assert.Equal("Loop current saturated", shown.Description);
            Assert.Equal(4, parameter.DisplayBit);
        }

        [Fact]
        public async Task AsciiEditMaskTakesAsManyCharactersAsTheParameterHolds()
        {
            var renderer = new Renderer();
            var node = Node(VariableTypeEnum.Ascii, "TAG", "Tag");
            var parameter = await renderer.CreateAsync<AsciiStringParameterViewModel>(node);
            // Publishes 8 to the parameter's Size attribute, so the mask is built for eight
            // characters.
            Renderer.Publish(parameter.Size, node, "Size", 8);

            // Wrapping the mask in ^( and )$ makes it match the whole string: the eight characters
            // of "PT-301-A" fit, while nine characters or none do not.
            Assert.Matches("^(" + parameter.MaskFormat + ")$", "PT-301-A");
            Assert.DoesNotMatch("^(" + parameter.MaskFormat + ")$", "PT-301-AB");
            Assert.DoesNotMatch("^(" + parameter.MaskFormat + ")$", string.Empty);

            // A six-character tag is written exactly as given.
            await parameter.InvokeActionsAndWriteAsync("PT-301");
            Assert.Equal(new object[] { "PT-301" }, node.WrittenValues);
        }

        [Fact]
        public async Task DateRefusesAYearOutsideTheDeviceCalendarAndWritesADateWithin()
        {
            var renderer = new Renderer();
            var node = Node(VariableTypeEnum.Date, "DATE", "Date");
            var parameter = await renderer.CreateAsync<DateParameterViewModel>(node);
            Renderer.Publish(parameter, node, new DateTime(2020, 1, 1));

            // The test puts the last accepted date at the end of 2155: 2156-01-01 is refused with
            // a balloon that starts with the invalid-date message, while 2155-12-31 is written.
            await parameter.InvokeActionsAndWriteAsync(new DateTime(2156, 1, 1));
            Assert.Empty(node.WrittenValues);
            Assert.StartsWith(ErrorMessages.InvalidParameterValueOnDateTime, parameter.PopupBalloonInfoData.BalloonMessage);

            await parameter.InvokeActionsAndWriteAsync(new DateTime(2155, 12, 31));
            Assert.Equal(new object[] { new DateTime(2155, 12, 31) }, node.WrittenValues);
        }

        [Theory]
        [InlineData(100.0f, true)]
        [InlineData(40.0f, false)]
        public async Task ArithmeticEditIsAcceptedWithinAnyOfItsRangesBoundsIncluded(float edit, bool written)
        {
            var renderer = new Renderer();
            var node = Node(VariableTypeEnum.Float);
            // The two ranges leave a gap: 100.0 is the upper bound of the second range and is
            // written, while 40.0 falls between 20 and 50 and is refused. An edit therefore needs
            // to fit only one range, and the bounds count as inside.
            node.Attributes["ListOfRanges"] = new List<MinMaxPair> { new MinMaxPair(-10.0f, 20.0f), new MinMaxPair(50.0f, 100.0f) };
            var parameter = await renderer.CreateAsync<FloatArithmeticParameterViewModel>(node);
            Renderer.Publish(parameter, node, 0.0f);

            await parameter.InvokeActionsAndWriteAsync(edit);

            Assert.Equal(written, node.WrittenValues.Count == 1);
        }

        [Fact]
        public async Task ArithmeticEditThatIsNoNumberIsRefused()
        {
            var renderer = new Renderer();
            var node = Node(VariableTypeEnum.Integer);
            var parameter = await renderer.CreateAsync<IntegerArithmeticParameterViewModel>(node);
            Renderer.Publish(parameter, node, 1);

            // A string that does not parse as an integer is refused without a write, and the data
            // keeps the published 1.
            await parameter.InvokeActionsAndWriteAsync("12a");

            Assert.Empty(node.WrittenValues);
            Assert.Equal(1, parameter.Value.Data);
        }

        [Fact]
        public async Task ChangedFormatOrRangesOfTheDeviceChangeTheMasksAndTheRange()
        {
            var renderer = new Renderer();
            var node = Node(VariableTypeEnum.Float);
            node.Attributes["DisplayFormat"] = "%.1f";
            node.Attributes["ListOfRanges"] = new List<MinMaxPair> { new MinMaxPair(0.0f, 10.0f) };
            var parameter = await renderer.CreateAsync<FloatArithmeticParameterViewModel>(node);
            // "%.1f" maps to the .NET fixed-point mask "F1".
            Assert.Equal("F1", parameter.DisplayMaskFormat);

            node.Attributes["DisplayFormat"] = "%.3f";
            node.Attributes["ListOfRanges"] = new List<MinMaxPair> { new MinMaxPair(0.0f, 50.0f) };
            // Both attributes are fetched again before the masks and range are read; after that,
            // "%.3f" gives "F3" and the maximum follows the new range to 50.
            await parameter.DisplayFormat.GetDataAsync(true);
            await parameter.ListOfRanges.GetDataAsync(false);

            Assert.Equal("F3", parameter.DisplayMaskFormat);
            Assert.Equal(50.0, Convert.ToDouble(parameter.MinMax.MaxValue));
        }
    }
}
