/*
 * These tests build reference providers over the device fixture and check each provider two ways:
 * looking up one reference by browse name, and listing all references through a filter. The
 * store-backed providers get entries through AddReference before they are queried, and a second
 * node is built to show that entries are kept per node. The array test swaps the configuration
 * manager for a RealProxy that answers every call with fixed results, so the listing runs against
 * known children.
 */
extern alias core;

using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Framework.Core;
using Xunit;

namespace InformationModelFdi.Tests
{
    /// <summary>
    /// Rules of 108's reference providers on PT-301's online view: the unsolicited UI actions of a view, which 051's
    /// UnsolicitedUiActionManager stores in the UID context (IReferenceStore) and reads back through the view's
    /// UnsolicitedUiActionReferenceProvider; the axis and plugin bookmarks of a UID node, which NodeReferenceProvider builds as
    /// axis and plugin nodes; and the elements of a reference array (PT-301's description has none, so a configuration
    /// answering for one stands in), which DdItemReferenceProvider2 lists through the browse filter.
    /// </summary>
    public class ReferenceProviderTests : IClassFixture<DeviceFixture>
    {
        /// <summary>
        /// xUnit creates the fixture once for the class and passes it to each test instance, so
        /// every test sees the same device, view, manager and workspace.
        /// </summary>
        private readonly DeviceFixture _device;

        public ReferenceProviderTests(DeviceFixture device)
        {
            _device = device;
            // Stops each test at the start, with the creation status text, if the fixture's device
            // could not be built.
            Assert.True(_device.Created.Status.IsSuccessful, _device.Created.Status.ToString());
        }

        [Fact]
        public void UnsolicitedUiActions_OfAView_AreTheActionEntriesStoredForIt()
        {
            var context = DeviceFixture.NewContext();
            // A new store per test, so the provider sees only the two entries added below.
            var store = new core::SubscriptionRegistry();
            var provider = new UnsolicitedUiActionReferenceProvider(store);
            // An action entry and a bookmark entry are stored under the same view; the provider
            // must answer for the action only.
            store.AddReference(_device.View, new ActionNodeDescriptor("write_message_method", ActionTypeEnum.Method));
            store.AddReference(_device.View, new BookmarkData("tag", typeof(object), System.DateTime.Now, null));

            Assert.True(provider.TryGetReferenceInfo(_device.View, "write_message_method", context, out var action).IsSuccessful);
            Assert.Equal(typeof(UnsolicitedUiActionNode), action.NodeInfo.NodeType);
            Assert.Equal("write_message_method", action.NodeInfo.BrowseName);
            Assert.Equal(ActionTypeEnum.Method, action.NodeInfo.Data["ActionType"]);
            // Assert.Same checks identity: the action node's data must hold the view's own manager
            // and device objects.
            Assert.Same(_device.Manager, action.NodeInfo.Data["ConfigurationManager"]);
            Assert.Same(_device.Device, action.NodeInfo.Data["AccessControlNode"]);

            // The bookmark is stored under the same view but is not an action, so the lookup fails
            // and leaves the out value null.
            Assert.False(provider.TryGetReferenceInfo(_device.View, "tag", context, out var bookmark).IsSuccessful);
            Assert.Null(bookmark);
            Assert.Equal(new[] { "write_message_method" }, provider.GetAllReferenceInfos(_device.View, context, new NullFilter()).Select(r => r.NodeInfo.BrowseName));
            // Same manager and device as the fixture's view, but a different node with nothing
            // stored under it, so the listing comes back empty.
            var otherView = new OnlineViewNode(DeviceFixture.Data("Online", new System.Collections.Generic.Dictionary<string, object>
            {
                { "ConfigurationManager", _device.Manager },
                { "AccessControlNode", _device.Device },
            }), null, new ReferenceProviderManager(), null);
            Assert.Empty(provider.GetAllReferenceInfos(otherView, context, new NullFilter()));
        }

        [Fact]
        public void AUidsAxisAndPluginBookmarks_AreTheSameNodeTypes_LookedUpByNameAndListed()
        {
            var context = DeviceFixture.NewContext();
            // The menu's node data, including its ConfigurationReference, seeds a UID node placed
            // under the workspace's browse path.
            Assert.True(new TopLevelMenuReferenceProvider().TryGetReferenceInfo(_device.Workspace, "process_variables_root_menu", context, out var menu).IsSuccessful);
            var uidNode = new UidNode(DeviceFixture.Data("Uid", menu.NodeInfo.Data, _device.Workspace.BrowsePath), null, new ReferenceProviderManager(), null);
            // The menu reference's identifier is reused so the axis and plugin references point at
            // items under the same parent.
            var identifier = ((Reference)menu.NodeInfo.Data["ConfigurationReference"]).Identifier;
            var store = new core::SubscriptionRegistry();
            var provider = new NodeReferenceProvider(store);

            // Each pass stores one more entry, so the second pass lists both entries; that is why
            // Single picks the entry by browse name.
            foreach (var (name, item, nodeType) in new (string, DdItem, System.Type)[] { ("y_axis", new Axis("y_axis"), typeof(AxisNode)), ("uip", new Plugin("uip"), typeof(PluginNode)) })
            {
                // The entry is keyed by the UID node, and its last argument is the name the lookup
                // below uses.
                store.AddReference(uidNode, new AttributeAccessEntry(new Reference(identifier, item), uidNode.WorkspaceHandle, name));
                Assert.True(provider.TryGetReferenceInfo(uidNode, name, context, out var single).IsSuccessful);
                Assert.Equal(nodeType, single.NodeInfo.NodeType);
                Assert.Equal(nodeType, provider.GetAllReferenceInfos(uidNode, context, new NullFilter()).Single(r => r.NodeInfo.BrowseName == name).NodeInfo.NodeType);
            }
        }

        [Fact]
        public void AReferenceArraysListing_LeavesOutTheVariableElementsItsFilterExcludes()
        {
            var array = new ReferenceArrayNode(DeviceFixture.Data("array", new System.Collections.Generic.Dictionary<string, object>
            {
                { "ConfigurationManager", (IConfigurationManager)new VariableAndCollectionElements().GetTransparentProxy() },
                { "ConfigurationReference", new Reference(new ItemKeywordReferenceIdentifier(ItemTypeEnum.Keyword), new ReferenceArray("array")) },
                { "WorkspaceId", _device.Workspace.WorkspaceHandle },
                { "AccessControlNode", _device.Device },
            }), null, new ReferenceProviderManager(), null);

            // Of the proxy's two elements, the Float variable at index 0 is left out by the
            // collection filter and the collection at index 1 is kept, listed under its index as
            // browse name.
            var listed = new DdItemReferenceProvider2().GetAllReferenceInfos(array, DeviceFixture.NewContext(), new TargetFilter(new CollectionType()));

            Assert.Equal(new[] { "1" }, listed.Select(r => r.NodeInfo.BrowseName));
        }

        /// <summary>A configuration whose reference array holds a Float variable (element 0) and a collection (element 1).</summary>
        private sealed class VariableAndCollectionElements : RealProxy
        {
            /// <summary>
            /// One Normal status shared by every answer the proxy gives.
            /// </summary>
            private static readonly Status Good = new Status(null, StatusType.Normal, true);

            /// <summary>
            /// Typing the proxy as IConfigurationManager is what lets GetTransparentProxy be cast
            /// to that interface.
            /// </summary>
            public VariableAndCollectionElements() : base(typeof(IConfigurationManager))
            {
            }

            /// <summary>
            /// Begin calls get a completed task holding the answer chosen by method name; every
            /// other call is treated as the matching End call and returns the result of the task
            /// passed as its first argument.
            /// </summary>
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var id = new ItemKeywordReferenceIdentifier(ItemTypeEnum.Keyword);
                // The attribute-keyword lookup returns the array "elements", the children call
                // returns its two element references, and any other Begin call gets one attribute
                // result saying the variable type is Float.
                object answer = call.MethodName == "BeginGetChildByAttributeKeyword" ? new GetChildResult(Good, new Reference(id, new ReferenceArray("elements")))
                    : call.MethodName == "BeginGetChildren" ? new GetChildrenResult(Good, new Reference[] { new ElementReference(id, new Variable("pressure", 1), 0), new ElementReference(id, new Collection("limits"), 1) })
                    : (object)new GetAttributesResult(Good, new[] { new AttributeResult(Good, VariableTypeEnum.Float, AttributeNameEnum.VariableType) });
                var returned = call.MethodName.StartsWith("Begin") ? System.Threading.Tasks.Task.FromResult(answer) : ((System.Threading.Tasks.Task<object>)call.Args[0]).Result;
                // The ReturnMessage carries the call's logical context and the call itself, so the
                // proxy's caller receives the returned value.
                return new ReturnMessage(returned, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
