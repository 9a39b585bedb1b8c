/*
 * Unit tests of WriteCommandHandler's encoding and decoding, run with no device behind them. Every
 * collaborator is a Stub whose answer function looks at the name of the called method. The EDD
 * stub gives each variable its type and size, and the chain of call-context stubs returns values
 * from _workspaceValues. The tests then check the bytes EncodeWriteCommand builds and the value
 * items TryProcessCommandResponse decodes. Each test gets a fresh instance, so the workspace
 * dictionary starts empty every time.
 */
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.Command;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Configuration.EddWrapperSupport.CommRequest;
using Velledex.CCS.Fdi.Core;
using Xunit;

namespace FfGpeConfiguration.Tests
{
    using ReferenceItem = Velledex.CCS.Common.Data.Command.ReferenceItem;

    /// <summary>
    /// 040's WriteCommandHandler, the GPE command path's encoder and decoder, with the helpers its base is given (the codec of
    /// each variable type): a command for two Modbus holding-register variables, a float (two registers) and an unsigned 16-bit
    /// value, as the description maps them. The EDD service answers the variables' types and sizes, the call context the values
    /// a write takes from the workspace.
    /// </summary>
    public class GpeCommandTests
    {
        private const uint Setpoint = 0x101, Mode = 0x102;

        /// <summary>
        /// Holds workspace values by item id, which the stubbed ICallContext.GetValue reads; an id
        /// with no entry answers null.
        /// </summary>
        private readonly Dictionary<uint, object> _workspaceValues = new Dictionary<uint, object>();
        private readonly WriteCommandHandler _handler;
        private readonly IWorkspaceDirector _director;
        private readonly CallHandleContext _context = new CallHandleContext(5, StackFixture.NewContext());

        public GpeCommandTests()
        {
            var edd = Stub.Of<IEddService>(c =>
            {
                switch (c.MethodName)
                {
                    case "GetParameterTypeAndSize":
                        // Setpoint is a 4-byte float, which takes two registers. Every other item,
                        // Mode included, is a 2-byte unsigned integer in one register.
                        return ItemId(c.Args[0]) == Setpoint ? new ParameterTypeAndSize(VariableTypeEnum.Float, 4) : new ParameterTypeAndSize(VariableTypeEnum.UnsignedInteger, 2);
                    default:
                        // Any other EDD method answers null, or the default of a value return type
                        // (see Stub.Invoke).
                        return null;
                }
            });
            var actions = Stub.Of<IActionHandler>(c => c.MethodName.StartsWith("ExecuteVariableActions") ? (object)true : null);
            var callContext = Stub.Of<ICallContext>(c => c.MethodName == "GetValue" && _workspaceValues.TryGetValue(ItemId(c.Args[0]), out var v) ? v : null);
            var callContexts = Stub.Of<ICallContextManager>(c => c.MethodName == "GetCallContext" ? callContext : null);
            // The handler reaches the workspace only through
            // IWorkspaceDirector.CallContextManager, then GetCallContext, then GetValue. The proxy
            // sees the property getter under the method name get_CallContextManager.
            _director = Stub.Of<IWorkspaceDirector>(c => c.MethodName == "get_CallContextManager" ? callContexts : null);
            _handler = new WriteCommandHandler(edd, actions, Stub.Of<ILogger>(c => null));
        }

        /// <summary>
        /// The item id is the last element of the reference's access key; a reference of any other
        /// type throws InvalidCastException here.
        /// </summary>
        private static uint ItemId(object reference) => ((IdedValueItemReferenceIdentifier)reference).ValueAccessKey.KeyElements.Last().ItemId;

        private static IdedValueItemReferenceIdentifier Variable(uint itemId)
        {
            var key = new CompoundKey(new List<ReferenceIdentifierElement> { new ReferenceIdentifierElement(ItemTypeEnum.Variable, itemId) });
            // The same one-element key serves as both keys of the identifier.
            return new IdedValueItemReferenceIdentifier(ItemTypeEnum.Variable, key, key);
        }

        /// <summary>
        /// The request and reply item lists decide which variables are encoded into the request and
        /// decoded from the reply, in list order.
        /// </summary>
        private static RequestContext Command(RequestOperation operation, IEnumerable<CommandDataItem> request, IEnumerable<CommandDataItem> reply) =>
            new RequestContext("FUNCTION=\"16\"", operation, new CommandTransaction(0x7001, 0, request, reply), "setpoint_registers", 0x7001);

        private static ReferenceItem Item(uint itemId) => new ReferenceItem(Variable(itemId), 0, 0, 0);

        [Fact]
        public void EncodeWriteCommand_WritesTheNewValueAndTheWorkspaceValues_MostSignificantByteFirst()
        {
            // Mode is not the value being written, so the encoder must take it from the workspace:
            // 0x0102 gives the bytes 0x01, 0x02.
            _workspaceValues[Mode] = 0x0102u;
            var command = Command(RequestOperation.Write, new[] { Item(Setpoint), Item(Mode) }, new CommandDataItem[0]);

            // The written value 12.5f is 0x41480000 as an IEEE 754 single, so the setpoint
            // contributes 0x41 0x48 0x00 0x00 ahead of Mode's two bytes.
            _handler.EncodeWriteCommand(command, _director, new WriteValueInfo(Variable(Setpoint), 12.5f, false), _context, out var data);

            // 12.5 as an IEEE 754 float in two registers, then the mode register from the workspace
            Assert.Equal(new byte[] { 0x41, 0x48, 0x00, 0x00, 0x01, 0x02 }, data);
        }

        [Fact]
        public void TryProcessCommandResponse_OfARead_DecodesEachReplyItemInOrder()
        {
            var command = Command(RequestOperation.Read, new CommandDataItem[0], new[] { Item(Setpoint), Item(Mode) });

            // The reply holds 0x42280000 for the 4-byte setpoint, which is 42.0f, then 0x0007 for
            // the 2-byte mode. The returned flag is expected to be false when decoding succeeds.
            var failed = _handler.TryProcessCommandResponse(new GpeRequestData("FUNCTION=\"3\"", null, null, new byte[0]), command, new GpeResponseData(0, 0, new byte[] { 0x42, 0x28, 0x00, 0x00, 0x00, 0x07 }), _director, _context, out var results);

            Assert.False(failed);
            var values = results.Cast<DdValueItem>().ToList();
            Assert.Equal(42.0f, System.Convert.ToSingle(values[0].Value));
            Assert.Equal(7u, System.Convert.ToUInt32(values[1].Value));
            Assert.All(values, v => Assert.Equal(QualityEnum.Good, v.Quality.Quality));
        }

        [Fact]
        public void TryProcessCommandResponse_OfAWriteWithoutReplyItems_ReportsTheWrittenValues()
        {
            var command = Command(RequestOperation.Write, new[] { Item(Mode) }, new CommandDataItem[0]);
            // With no reply items the result comes from the request bytes: 0x00 0x05 read as
            // Mode's 2-byte value gives 5.
            var request = new GpeRequestData("FUNCTION=\"6\"", null, null, new byte[] { 0x00, 0x05 });

            // The response carries no data, so only the request can supply the reported value.
            var failed = _handler.TryProcessCommandResponse(request, command, new GpeResponseData(0, 0, new byte[0]), _director, _context, out var results);

            Assert.False(failed);
            var written = Assert.IsType<DdValueItem>(Assert.Single(results));
            Assert.Equal(Mode, ItemId(written.ReferenceId));
            Assert.Equal(5u, System.Convert.ToUInt32(written.Value));
        }
    }
}
