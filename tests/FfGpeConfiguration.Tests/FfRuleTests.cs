/*
 * Checks the FF rules directly, without a device stack, on references built the way the
 * configuration engine keys PT-101's parameters. FfCommunicationHandler is built on stubs and fed
 * FF replies to read a status, a response and a quality from them. FfConfigChangeMonitor is set up
 * with a stub scheduler that records each poll it adds, then fed value changes. One settings stub
 * feeds both, and its max age and priority show up in the polls the monitor adds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeviceHost;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Configuration.Protocol.FF.ConfigChangeMonitor;
using Velledex.CCS.Fdi.Core;
using Xunit;

namespace FfGpeConfiguration.Tests
{
    /// <summary>
    /// 105's FF rules the FF job rests on, on the references the configuration engine gives PT-101's parameters (description
    /// block item id, block index, variable): the request handler's reading of an FF reply (a refused write is the FMS error)
    /// and FfConfigChangeMonitor's watch of the blocks' static revisions.
    /// </summary>
    public class FfRuleTests
    {
        /// <summary>
        /// Item ids used as the Variable element of the built references.
        /// </summary>
        private const uint StRev = 0x80020001, TagDesc = 0x80020002, Strategy = 0x80020003;

        private readonly CallHandleContext _context = new CallHandleContext(3, StackFixture.NewContext());
        /// <summary>
        /// Answers the two property getters by method name, 5000 for max age and 7 for priority,
        /// and null for anything else.
        /// </summary>
        private readonly IConfigurationSettings _settings = Stub.Of<IConfigurationSettings>(c =>
            c.MethodName == "get_ConfigurationChangeMaxAge" ? 5000u : c.MethodName == "get_ConfigurationChangeCounterCommPriority" ? (object)7u : null);

        private static IdedValueItemReferenceIdentifier Parameter(uint block, uint itemId)
        {
            // The BlockIndex element is the same for every block here; only the Block and Variable
            // elements vary.
            var key = new CompoundKey(new List<ReferenceIdentifierElement>
            {
                new ReferenceIdentifierElement(ItemTypeEnum.BlockIndex, 0x80010001), new ReferenceIdentifierElement(ItemTypeEnum.Block, block),
                new ReferenceIdentifierElement(ItemTypeEnum.Variable, itemId)
            });
            // The one key serves as both keys of the reference.
            return new IdedValueItemReferenceIdentifier(ItemTypeEnum.Variable, key, key);
        }

        private FfCommunicationHandler NewHandler()
        {
            // Every parameter is described as a two-byte unsigned integer, which is how reply
            // bytes are decoded.
            var edd = Stub.Of<IEddService>(c => c.MethodName == "GetParameterTypeAndSize" ? new ParameterTypeAndSize(VariableTypeEnum.UnsignedInteger, 2) : null);
            // Any call whose name starts with ExecuteVariableActions returns true; every other
            // call returns null.
            var actions = Stub.Of<IActionHandler>(c => c.MethodName.StartsWith("ExecuteVariableActions") ? (object)true : null);
            var director = Stub.Of<IWorkspaceDirector>(c => null);
            var logger = Stub.Of<ILogger>(c => null);
            return new FfCommunicationHandler(director, edd, new OperationService(edd, actions, logger), logger, _settings);
        }

        [Fact]
        public void RefusedWrite_GivesTheFmsErrorAsStatusAndAsTheParametersQuality()
        {
            var handler = NewHandler();
            var write = new RequestOperationHandler(new WrappedValueItem(Parameter(1000, StRev), 1001), new FfWriteParamRequest(1001, 0, new byte[] { 0, 9 }, 3), RequestOperation.Write, _context);
            // the device refuses: class 6 (access), code 2 (object access denied)
            var refused = new FfResponseData(6, 2, 0, new byte[0]);

            // A refusal is not an exception: the status and the out response both carry it.
            var status = handler.InterpretCommunicationResult(write, refused, out var response);
            var quality = handler.ParseResponseQuality(write, refused, out var entries, out _);

            Assert.Equal(StatusCodes.ConfigurationStatusCode.DeviceResponseError, status.StatusData);
            // The reply's first two values, 6 and 2, appear as the status's last two, after a 0.
            Assert.Equal(new FieldbusCommunicationStatus(0, 6, 2), response);
            Assert.Equal(QualityEnum.StatusError, quality.Quality);
            var entry = Assert.IsType<DdValueItem>(Assert.Single(entries));
            // A refused write leaves the entry without a value; the FMS error rides in its quality
            // instead.
            Assert.Null(entry.Value);
            Assert.Equal(new FieldbusCommunicationStatus(0, 6, 2), entry.Quality.AdditionalInformation);
        }

        [Fact]
        public void AcceptedRead_DecodesTheParameterFromTheReply()
        {
            var handler = NewHandler();
            var read = new RequestOperationHandler(new WrappedValueItem(Parameter(1000, StRev), 1001), new FfReadParamRequest(1001, 0, 4), RequestOperation.Read, _context);
            // Decoded as a two-byte unsigned integer, 0x00 0x03 is 3: the first byte is the high
            // one.
            var reply = new FfResponseData(0, 0, 0, new byte[] { 0x00, 0x03 });

            var status = handler.InterpretCommunicationResult(read, reply, out var response);
            var quality = handler.ParseResponseQuality(read, reply, out var entries, out _);

            Assert.True(status.IsSuccessful);
            // An accepted reply gives no communication response.
            Assert.Null(response);
            Assert.Equal(QualityEnum.Good, quality.Quality);
            Assert.Equal(3u, Convert.ToUInt32(Assert.IsType<DdValueItem>(Assert.Single(entries)).Value));
        }

        [Fact]
        public void ConfigChangeMonitor_PollsEachBlocksStaticRevisionOnce_AndReportsItsValue()
        {
            var polled = new List<(IdedValueItemReferenceIdentifier Reference, uint MaxAge, uint Priority)>();
            var scheduler = Stub.Of<IDynamicVariableScheduler>(c =>
            {
                // Keeps arguments 0, 1 and 3 of each AddPollItem call: the reference, the max age
                // and the priority.
                if (c.MethodName == "AddPollItem") polled.Add(((IdedValueItemReferenceIdentifier)c.Args[0], (uint)c.Args[1], (uint)c.Args[3]));
                return null;
            });
            var edd = Stub.Of<IEddService>(c =>
            {
                switch (c.MethodName)
                {
                    case "GetSymbolNameFromItemId": return "__st_rev";
                    case "GetParameterTypeAndSize": return new ParameterTypeAndSize(VariableTypeEnum.UnsignedInteger, 2);
                    default: return null;
                }
            });
            var view = new DeviceOnlineView(new SystemId("PT-101"));
            var notifications = new NotificationService();
            var monitor = new FfConfigChangeMonitor(_settings);
            monitor.Initialize(scheduler, edd, view);

            // two parameters of the resource block and one of the AI block arrive
            var values = new ValueChangedEventArgs(view.SystemId);
            // Two parameters of block 1000 and one of block 1200.
            foreach (var parameter in new[] { Parameter(1000, TagDesc), Parameter(1000, Strategy), Parameter(1200, TagDesc) })
            {
                values.ValueList.Add(new ValueChange(parameter, null, null, new SourceValue("x", new DataQuality(), DateTime.Now), _context));
            }
            var invalidated = monitor.HandleValueChanged(values, notifications, null, _context);

            // Values other than a static revision change nothing and report nothing.
            Assert.Empty(invalidated);
            Assert.Empty(notifications.GetReported());
            // One poll per block, in order of first arrival, even though block 1000 had two
            // parameters.
            Assert.Equal(new[] { "1000", "1200" }, polled.Select(p => p.Reference.ValueAccessKey.KeyElements.Single(e => e.ItemType == ItemTypeEnum.Block).ItemId.ToString()).ToArray());
            // Each poll is for the block's StRev, with the max age and priority from the settings
            // stub.
            Assert.All(polled, p => Assert.Equal((StRev, 5000u, 7u), (p.Reference.ValueAccessKey.KeyElements.Last().ItemId, p.MaxAge, p.Priority)));

            // the resource block's static revision arrives (after a write of a static parameter it has gone up)
            var revision = new ValueChangedEventArgs(view.SystemId);
            // A value for the reference the monitor polls for block 1000.
            revision.ValueList.Add(new ValueChange(polled[0].Reference, null, null, new SourceValue((ushort)2, new DataQuality(), DateTime.Now), _context));
            invalidated = monitor.HandleValueChanged(revision, notifications, null, _context);

            // The revision value is reported as it arrived, for the view the monitor was set up
            // with.
            var reported = Assert.IsType<ConfigChangeCounterChangedEvent>(Assert.Single(notifications.GetReported()));
            Assert.Equal((ushort)2, reported.ParameterValue.Value);
            Assert.Same(view, reported.View);
            var block = Assert.Single(invalidated);
            // The reference handed back to be invalidated is the block itself: BlockIndex and
            // Block, with no Variable element.
            Assert.Equal(new[] { "BlockIndex:2147549185", "Block:1000" }, ((IdedItemReferenceIdentifier)block).AttributeAccessKey.KeyElements.Select(e => e.ItemType + ":" + e.ItemId).ToArray());
            // The revision value adds no new poll.
            Assert.Equal(2, polled.Count);
        }
    }
}
