/*
 * Checks how a CompositeCommandSelector chooses among command-list builders for a device, item and
 * operation, and how HartRequestFilter and PriorityCommandSelector order the candidate commands.
 * Devices registers PT-301 as HART with maker 0x1A, another HART device with maker 0x26 and a
 * Fieldbus device with maker 0x1A, so the filter's choice can be told apart by protocol and maker.
 * BuildCommandList takes the candidate commands and a list the caller marks low priority. Only
 * command numbers are compared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Fdi.Core;
using Xunit;

namespace Online.Tests
{
    /// <summary>Which builder picks the commands of a request, and the order it puts them in.</summary>
    public class CommandSelectionTests
    {
        private static readonly SystemId Pt301 = new SystemId("PT-301");
        private static readonly SystemId OtherMakersHart = new SystemId("HART-OTHER");
        private static readonly SystemId FfDevice = new SystemId("PT-101");

        private static readonly DeviceInformation Devices = new DeviceInformation()
            .Add(Pt301, new HartProtocol(7), 0x1A)
            .Add(OtherMakersHart, new HartProtocol(7), 0x26)
            .Add(FfDevice, new FieldbusProtocol(), 0x1A);

        /// <summary>
        /// The id is 0x2000 plus the number, so Command(3) has id 0x2003; all other arguments are
        /// the same for every command.
        /// </summary>
        private static CommandListElement Command(uint number) => new CommandListElement(0x2000 + number, number, 0, 1, new List<CommandIndex>());

        /// <summary>
        /// Reduces each command to its number, so only the order of numbers is compared.
        /// </summary>
        private static uint[] Numbers(IEnumerable<CommandListElement> commands) => commands.Select(c => c.CommandNumber).ToArray();

        [Fact]
        public void ThePressureOfTheSimulatedHartDeviceIsReadByTheHartFilterInTheCallersOrder()
        {
            var hartFilter = new HartRequestFilter(Devices);
            var selector = new CompositeCommandSelector(new ICommandListBuilder[] { hartFilter, new PriorityCommandSelector() });

            var builder = selector.GetCommandListBuilder(Pt301, Items.Pressure, RequestOperation.Read);

            // The composite hands back the filter instance itself.
            Assert.Same(hartFilter, builder);
            // Commands 1 and 3 both reply the pressure; the one the caller marks low priority goes last.
            var commands = builder.BuildCommandList(Pt301, Items.Pressure, RequestOperation.Read, new[] { Command(1), Command(3) }, new[] { Command(1) });
            // Command 1 is marked low priority and so moves behind 3.
            Assert.Equal(new uint[] { 3, 1 }, Numbers(commands));
        }

        [Fact]
        public void OnlyTheMakersHartDevicesPassTheFilterOthersFallBackToTheFirstReadyBuilder()
        {
            var fallback = new PriorityCommandSelector();
            var hartFilter = new HartRequestFilter(Devices);
            // The fallback is listed first here, yet PT-301 still gets the HART filter, so list
            // order alone does not decide.
            var selector = new CompositeCommandSelector(new ICommandListBuilder[] { fallback, hartFilter });

            Assert.Same(hartFilter, selector.GetCommandListBuilder(Pt301, Items.Pressure, RequestOperation.Read));
            Assert.False(hartFilter.CanSendRequest(OtherMakersHart, Items.Pressure, RequestOperation.Read));
            // Same maker 0x1A but Fieldbus protocol: the filter needs both HART and maker 0x1A.
            Assert.False(hartFilter.CanSendRequest(FfDevice, Items.Pressure, RequestOperation.Read));
            // When the filter declines, the composite returns the priority selector.
            Assert.Same(fallback, selector.GetCommandListBuilder(OtherMakersHart, Items.Pressure, RequestOperation.Read));

            // No builder at all.
            var none = new CompositeCommandSelector(new ICommandListBuilder[0]);
            // An empty composite throws instead of returning null.
            Assert.Throws<NotImplementedException>(() => none.GetCommandListBuilder(Pt301, Items.Pressure, RequestOperation.Read));
        }

        [Fact]
        public void ConfiguredCommandsComeFirstInTheirOrderThenTheRestThenTheCallersLowPriorityOnes()
        {
            var input = new[] { Command(0), Command(9), Command(3), Command(7), Command(44) };

            // Other operations than reads: 48, 3, 0, 9, 33 first, in that order.
            var write = new PriorityCommandSelector().BuildCommandList(Pt301, Items.Tag, RequestOperation.Write, input, new CommandListElement[0]);
            // Of the configured order, only 3, 0 and 9 are among the inputs, so they lead; 7 and
            // 44 follow in input order. Configured numbers absent from the input, 48 and 33, add
            // nothing.
            Assert.Equal(new uint[] { 3, 0, 9, 7, 44 }, Numbers(write));

            var withLowPriority = new PriorityCommandSelector().BuildCommandList(Pt301, Items.Tag, RequestOperation.Write, input, new[] { Command(3), Command(1) });
            // 3 is configured but marked low priority, so it goes last; 1 in the low list is not
            // an input and changes nothing.
            Assert.Equal(new uint[] { 0, 9, 7, 44, 3 }, Numbers(withLowPriority));

            // Reads: the HART filter puts command 44 first.
            var read = new HartRequestFilter(Devices).BuildCommandList(Pt301, Items.Pressure, RequestOperation.Read, input, new CommandListElement[0]);
            // After 44, the rest keep input order 0, 9, 3, 7 and do not follow the write ordering.
            Assert.Equal(new uint[] { 44, 0, 9, 3, 7 }, Numbers(read));
        }
    }
}
