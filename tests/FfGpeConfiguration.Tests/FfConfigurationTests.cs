/*
 * Checks PT-101's configuration through one stack and one configuration created online, shared by
 * all tests of the class through the FfDevice fixture. Tests list the blocks and then a block's
 * parameters, and read and write parameters through helpers. Reads use the Device workspace;
 * writes go to the Edit workspace and reach the device on commit. Writes that succeed stay on the
 * device for later tests, and a refused write is discarded so no pending edit is left behind.
 */
using System.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Xunit;

namespace FfGpeConfiguration.Tests
{
    /// <summary>
    /// The FF device PT-101 on the handheld's simulated segment (stubs/native/FfLib), configured through DeviceHost's stack:
    /// ConfigurationFactory.CreateConfiguration with 105's FieldbusProtocolRule and the host's block list (AddBlocks).
    /// </summary>
    [Collection("Device stack")]
    public class FfConfigurationTests : IClassFixture<FfConfigurationTests.FfDevice>
    {
        /// <summary>
        /// Keeps the creation result even when creation fails; the first test asserts its status
        /// with its message.
        /// </summary>
        public sealed class FfDevice : System.IDisposable
        {
            public FfDevice()
            {
                Stack = new StackFixture();
                Created = Stack.CreateOnline("PT-101");
            }

            public StackFixture Stack { get; }

            public CreateConfigurationResult Created { get; }

            public void Dispose()
            {
                (Created.ConfigurationManager as System.IDisposable)?.Dispose();
                // The configuration manager is disposed before the stack it was created on.
                Stack.Dispose();
            }
        }

        private readonly FfDevice _device;

        public FfConfigurationTests(FfDevice device)
        {
            _device = device;
        }

        private IConfigurationManager Manager => _device.Created.ConfigurationManager;

        [Fact]
        public void CreateConfiguration_ForTheFfDevice_AddsTheHostsBlocksToTheEngine()
        {
            Assert.True(_device.Created.Status.IsSuccessful, _device.Created.Status.ToString());

            // With an empty reference, the block set holds every block the host added.
            var blocks = StackFixture.Call((cb, s) => Manager.BeginGetBlockSet(new GetBlockSetSpecifier(new ConfigurationReferenceIdentifier(), StackFixture.NewContext()), cb, s), Manager.EndGetBlockSet);

            Assert.True(blocks.Status.IsSuccessful, blocks.Status.ToString());
            // each block by its description item id and its object-dictionary index on the device
            Assert.Equal(new[] { "BlockIndex:2147549185,Block:1000", "BlockIndex:2147549186,Block:1200" },
                blocks.Blocks.Select(b => string.Join(",", ((IdedNonValueItemReferenceIdentifier)b.Identifier).AttributeAccessKey.KeyElements.Select(e => e.ItemType + ":" + e.ItemId))).OrderBy(k => k).ToArray());
        }

        [Fact]
        public void GetParameterSet_OfTheResourceBlock_GivesTheBlocksParametersUnderIt()
        {
            var blocks = StackFixture.Call((cb, s) => Manager.BeginGetBlockSet(new GetBlockSetSpecifier(new ConfigurationReferenceIdentifier(), StackFixture.NewContext()), cb, s), Manager.EndGetBlockSet);
            var resource = blocks.Blocks.Single(b => ((IdedNonValueItemReferenceIdentifier)b.Identifier).AttributeAccessKey.KeyElements.Any(e => e.ItemType == ItemTypeEnum.Block && e.ItemId == 1000));

            var parameters = StackFixture.Call((cb, s) => Manager.BeginGetParameterSet(new GetParameterSetSpecifier(resource.Identifier, StackFixture.NewContext()), cb, s), Manager.EndGetParameterSet);

            Assert.True(parameters.Status.IsSuccessful, parameters.Status.ToString());
            var keys = parameters.Parameters.Select(p => ((IdedValueItemReferenceIdentifier)p.Identifier).ValueAccessKey.KeyElements.ToList()).ToList();
            // ST_REV ... RESTART of ff_device.desc's resource block, each keyed under the block
            Assert.Equal(9, keys.Count);
            Assert.All(keys, k => Assert.Equal(new[] { ItemTypeEnum.BlockIndex, ItemTypeEnum.Block, ItemTypeEnum.Variable }, k.Select(e => e.ItemType).ToArray()));
            Assert.Contains(keys, k => k.Last().ItemId == 0x80020002);
        }

        [Fact]
        public void ReadWrite_ABlockParameterOnline_WritesThroughTheFfChannel_ARefusedWriteGivesTheFmsError()
        {
            var blocks = StackFixture.Call((cb, s) => Manager.BeginGetBlockSet(new GetBlockSetSpecifier(new ConfigurationReferenceIdentifier(), StackFixture.NewContext()), cb, s), Manager.EndGetBlockSet);
            var resource = blocks.Blocks.Single(b => ((IdedNonValueItemReferenceIdentifier)b.Identifier).AttributeAccessKey.KeyElements.Any(e => e.ItemType == ItemTypeEnum.Block && e.ItemId == 1000));
            var parameters = StackFixture.Call((cb, s) => Manager.BeginGetParameterSet(new GetParameterSetSpecifier(resource.Identifier, StackFixture.NewContext()), cb, s), Manager.EndGetParameterSet).Parameters;
            // Finds a parameter by the item id in the last key element; Single throws when none or
            // more than one match.
            DdItemReferenceIdentifier Param(uint id) => parameters.Single(p => ((IdedValueItemReferenceIdentifier)p.Identifier).ValueAccessKey.KeyElements.Last().ItemId == id).Identifier;
            var strategy = Param(0x80020003);
            var mode = Param(0x80020005);

            var read = Get(strategy, WorkspaceId.Device);
            Assert.True(read.Status.IsSuccessful, read.Status.ToString());
            // The value read from the device before any write in this test is 0.
            Assert.Equal(0u, System.Convert.ToUInt32(read.Value.Data));

            // the edit is kept under the block's key, and the write sends STRATEGY's two bytes to OD index 1000 + 3
            Assert.True(Set(strategy, 7u).Status.IsSuccessful);
            var commit = Commit();
            Assert.True(commit.Status.IsSuccessful, commit.Status.ToString());
            // Reading back from the Device workspace after the commit shows that the write reached
            // the device.
            Assert.Equal(7u, System.Convert.ToUInt32(Get(strategy, WorkspaceId.Device).Value.Data));

            // the resource block permits out-of-service and auto only: manual as target mode is refused by the device
            Assert.True(Set(mode, new byte[] { 0x10, 0x08, 0x88, 0x08 }).Status.IsSuccessful);
            // Only the mode edit is pending, so the commit has a single variable result.
            var refused = Commit().CommitVariableResults.Single();
            // Drops the refused edit so it is not committed again by later tests on the shared
            // configuration.
            StackFixture.Call((cb, s) => Manager.BeginDiscardChanges(new DiscardChangesSpecifier(StackFixture.NewContext()), cb, s), Manager.EndDiscardChanges);

            // The refusal reaches the caller as DeviceResponseError, with the FMS error class and
            // additional code in the communication response.
            Assert.Equal(Velledex.CCS.Common.Status.StatusCodes.ConfigurationStatusCode.DeviceResponseError, refused.Status.StatusData);
            var fms = Assert.IsType<FieldbusCommunicationStatus>(refused.CommunicationResponse);
            Assert.Equal(new byte[] { 8, 2 }, new[] { fms.ErrorClass, fms.AddCode }); // other: exceeds parameter limits
        }

        private GetValueResult Get(DdItemReferenceIdentifier item, WorkspaceId workspace) =>
            StackFixture.Call((cb, s) => Manager.BeginGetValue(new GetValueSpecifier(item, Manager.GetWorkspaceHandle(workspace), StackFixture.NewContext()), cb, s), Manager.EndGetValue);

        /// <summary>
        /// Always writes to the Edit workspace; nothing reaches the device until Commit.
        /// </summary>
        private SetValueResult Set(DdItemReferenceIdentifier item, object value) =>
            StackFixture.Call((cb, s) => Manager.BeginSetValue(new SetValueSpecifier(item, value, Manager.GetWorkspaceHandle(WorkspaceId.Edit), StackFixture.NewContext()), cb, s), Manager.EndSetValue);

        /// <summary>
        /// Commits every pending edit of the manager, not just the last one set.
        /// </summary>
        private CommitChangesResult Commit() =>
            StackFixture.Call((cb, s) => Manager.BeginCommitChanges(new CommitChangesSpecifier(StackFixture.NewContext()), cb, s), Manager.EndCommitChanges);
    }
}
