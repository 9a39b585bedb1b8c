using System;
using System.Collections.Generic;
using System.Linq;
using DeviceHost;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Xunit;

namespace InformationModelBootstrap.Tests
{
    /// <summary>
    /// The blocks of the FF device PT-101 (DeviceHost's settings, ff_device.desc), through the ActivityManager of
    /// DeviceHost's started stack.
    /// </summary>
    [Collection(InformationModelStackCollection.Name)]
    public class InformationModelFfBlockTests
    {
        private const string Blocks = "/Objects/DeviceSet/PT-101/Online/NonEdit/Blocks";
        private static readonly SystemId Pt101 = new SystemId("PT-101");
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(120);
        private static readonly CallContext Context = new CallContext(new UserContext("operator"), "en", 0, "operator");

        private readonly IActivityManager _manager;

        public InformationModelFfBlockTests(InformationModelStack im)
        {
            _manager = im.Manager;
        }

        /// <summary>
        /// The block set lists the description's two blocks as block nodes (the engine answers for them with block
        /// references), and a block's parameter set browses the parameters the description gives that block (the
        /// analog input has no RESTART; its octet-string TAG_DESC is among them).
        /// </summary>
        [Fact]
        public void TheBlockSet_ListsTheDevicesBlocks_AndABlockBrowsesItsParameters()
        {
            var blocks = Browse(Blocks, new TargetFilter(new BlockType()));
            Assert.Equal(new[] { "resource_block_0", "analog_input_block_0" }, blocks);

            var parameters = Browse(Blocks + "/analog_input_block_0/ParameterSet", new TargetFilter(new VariableType()));
            Assert.Contains("__st_rev", parameters);
            Assert.Contains("__alert_key", parameters);
            Assert.Contains("__tag_desc", parameters);
            Assert.DoesNotContain("__restart", parameters);
        }

        private List<string> Browse(string path, IFilter filter)
        {
            IAsyncResult pending = _manager.BeginBrowse(new BrowseSpecifier(_manager.RootNodeId, path, Context, filter, Pt101), _ => { }, null);
            Assert.True(pending.AsyncWaitHandle.WaitOne(Timeout), "the call did not complete");
            BrowseResult result = _manager.EndBrowse(pending);
            Assert.True(result.Status.IsSuccessful, path + ": " + result.Status.StatusData);
            return result.References.Select(r => r.Target.BrowseName).ToList();
        }
    }
}
