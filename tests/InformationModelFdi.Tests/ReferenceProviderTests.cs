/*
 * The core alias is needed to name the SubscriptionRegistry that serves as the reference store.
 * The test stores two entries against the fixture's view and reads them back through an
 * UnsolicitedUiActionReferenceProvider over the same store. Only action descriptors become
 * references, and only for the view node they were stored under.
 */
extern alias core;

using System.Linq;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Framework.Core;
using Xunit;

namespace InformationModelFdi.Tests
{
    /// <summary>
    /// Rules of 108's reference providers on PT-301's online view: the unsolicited UI actions of a view, which 051's
    /// UnsolicitedUiActionManager stores in the UID context (IReferenceStore) and reads back through the view's
    /// UnsolicitedUiActionReferenceProvider.
    /// </summary>
    public class ReferenceProviderTests : IClassFixture<DeviceFixture>
    {
        private readonly DeviceFixture _device;

        public ReferenceProviderTests(DeviceFixture device)
        {
            _device = device;
            // Stops the test with the device creation status if the fixture could not create
            // PT-301.
            Assert.True(_device.Created.Status.IsSuccessful, _device.Created.Status.ToString());
        }

        [Fact]
        public void UnsolicitedUiActions_OfAView_AreTheActionEntriesStoredForIt()
        {
            var context = DeviceFixture.NewContext();
            var store = new core::SubscriptionRegistry();
            var provider = new UnsolicitedUiActionReferenceProvider(store);
            // Both entries are stored for the same view: an action descriptor and a bookmark. Only
            // the descriptor should come back as a reference.
            store.AddReference(_device.View, new ActionNodeDescriptor("write_message_method", ActionTypeEnum.Method));
            store.AddReference(_device.View, new BookmarkData("tag", typeof(object), System.DateTime.Now, null));

            Assert.True(provider.TryGetReferenceInfo(_device.View, "write_message_method", context, out var action).IsSuccessful);
            Assert.Equal(typeof(UnsolicitedUiActionNode), action.NodeInfo.NodeType);
            Assert.Equal("write_message_method", action.NodeInfo.BrowseName);
            // The node data carries the descriptor's action type, plus the configuration manager
            // and access-control node taken from the view.
            Assert.Equal(ActionTypeEnum.Method, action.NodeInfo.Data["ActionType"]);
            Assert.Same(_device.Manager, action.NodeInfo.Data["ConfigurationManager"]);
            Assert.Same(_device.Device, action.NodeInfo.Data["AccessControlNode"]);

            // "tag" is stored, but as a bookmark rather than an action, so the lookup fails and
            // leaves the out value null.
            Assert.False(provider.TryGetReferenceInfo(_device.View, "tag", context, out var bookmark).IsSuccessful);
            Assert.Null(bookmark);
            Assert.Equal(new[] { "write_message_method" }, provider.GetAllReferenceInfos(_device.View, context, new NullFilter()).Select(r => r.NodeInfo.BrowseName));
            // This second view has the same manager and device but nothing stored under it. Its
            // empty result shows that entries are keyed by the view node itself.
            var otherView = new OnlineViewNode(DeviceFixture.Data("Online", new System.Collections.Generic.Dictionary<string, object>
            {
                { "ConfigurationManager", _device.Manager },
                { "AccessControlNode", _device.Device },
            }), null, new ReferenceProviderManager(), null);
            Assert.Empty(provider.GetAllReferenceInfos(otherView, context, new NullFilter()));
        }
    }
}
