/*
 * Reads IsModified through a ValueAttributeProvider2, held as its ValueAttributeProvider base and
 * backed by a BulkEditCache over a stub data source. Parameter resolves a configuration parameter
 * and wraps it in a RecordNode. That node carries the reference, manager, workspace handle and
 * access-control node the provider reads from node data. Read drives the asynchronous Begin/End
 * pair to completion and expects exactly one result. The test covers a parameter the configuration
 * answers for, a menu whose read it refuses, and an attribute name the provider rejects before any
 * read starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.Common.ExternalServices.BulkEditDataSourceAccess.Interfaces;
using Xunit;

namespace InformationModelFdi.Tests
{
    /// <summary>
    /// The value attributes of a parameter of PT-301 (ValueAttributeProvider, as ValueAttributeProvider2 serves IsModified
    /// over it) read through the configuration engine: the name the configuration answers for is handed back under the
    /// provider's name, a read the configuration refuses gives each requested name the configuration's status, and a name
    /// the provider does not serve is refused before anything is asked.
    /// </summary>
    public class ValueAttributeProviderTests : IClassFixture<DeviceFixture>
    {
        private readonly DeviceFixture _device;

        public ValueAttributeProviderTests(DeviceFixture device)
        {
            _device = device;
            // Stops every test with the creation status if the fixture's device could not be
            // created.
            Assert.True(_device.Created.Status.IsSuccessful, _device.Created.Status.ToString());
        }

        /// <summary>The host's bulk-edit store: nothing is marked; takes every parameter it is sent.</summary>
        private sealed class DataSource : IBulkEditDataSourceAccess
        {
            /// <summary>
            /// GetValue always returns false, so the cache never sees a marked parameter.
            /// </summary>
            public bool GetValue(SystemId systemId, Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference reference, string symbolName) => false;

            /// <summary>
            /// SetValues reports success for every key it receives.
            /// </summary>
            public Dictionary<string, bool> SetValues(SystemId systemId, Dictionary<string, TransferParameterContainer> parameters) =>
                parameters.ToDictionary(p => p.Key, p => true);
        }

        /// <summary>
        /// Starts the call with a callback that signals the event, then waits up to
        /// DeviceFixture.Timeout. The IsCompleted check also accepts a call that has finished even
        /// though the wait ran out. The end delegate is called either way, so its exceptions reach
        /// the test.
        /// </summary>
        private static T End<T>(Func<AsyncCallback, object, IAsyncResult> begin, Func<IAsyncResult, T> end)
        {
            var done = new ManualResetEventSlim();
            var pending = begin(_ => done.Set(), null);
            Assert.True(done.Wait(DeviceFixture.Timeout) || pending.IsCompleted, "the call did not complete");
            return end(pending);
        }

        private INode Parameter(string name, WorkspaceId workspace, CallContext context)
        {
            // The parameter set serves only for the lookup and for the browse path given to the
            // record node.
            var parameterSet = new ParameterSetNode(DeviceFixture.Data("ParameterSet", new Dictionary<string, object> { { "TopologyElement", _device.Workspace } }), null, new ReferenceProviderManager(), null);
            var parameter = ConfigurationSynchronousWrapper.GetParameterByName(parameterSet, name, context);
            Assert.True(parameter.Status.IsSuccessful, parameter.Status.ToString());
            return new RecordNode(DeviceFixture.Data(name, new Dictionary<string, object>
            {
                { "ConfigurationReference", parameter.Parameter },
                { "ConfigurationManager", _device.Manager },
                { "WorkspaceId", _device.Manager.GetWorkspaceHandle(workspace) },
                { "AccessControlNode", _device.Device },
            }, parameterSet.BrowsePath), null, new ReferenceProviderManager(), null);
        }

        /// <summary>
        /// Exactly one attribute is requested, so Single fails the test unless exactly one result
        /// comes back.
        /// </summary>
        private static AttributeReadResult Read(ValueAttributeProvider provider, INode node, CallContext context) =>
            End((cb, s) => provider.BeginReadAttributes(new InternalReadSpecifier(node, new List<string> { "IsModified" }, context, new SystemId(DeviceFixture.DeviceName), null), cb, s), provider.EndReadAttributes).Single();

        [Fact]
        public void IsModified_IsReadFromTheConfigurationUnderItsName_AndARefusedReadGivesItTheConfigurationsStatus()
        {
            var owner = DeviceFixture.NewContext();
            // The provider is built from the stack's logger and a BulkEditCache over the stub, so
            // nothing here touches a real bulk-edit store.
            ValueAttributeProvider provider = new ValueAttributeProvider2(new PublishHandlerFactory(_device.Stack.Logger), _device.Stack.Logger, new BulkEditCache(new DataSource(), _device.Stack.Logger));

            // The read succeeds under the requested name with a boxed false, because
            // upper_range_value is unmodified and the stub marks nothing.
            var unmodified = Read(provider, Parameter("upper_range_value", WorkspaceId.Device, owner), owner);
            Assert.Equal("IsModified", unmodified.AttributeName);
            Assert.True(unmodified.Status.IsSuccessful, unmodified.Status.StatusData?.ToString());
            Assert.Equal(false, unmodified.AttributeValue);

            // A menu has no value attributes: the configuration refuses the read.
            Assert.True(new TopLevelMenuReferenceProvider().TryGetReferenceInfo(_device.Workspace, "process_variables_root_menu", owner, out var menuInfo).IsSuccessful);
            // The menu's node gets its ConfigurationReference from the menu's reference info and
            // has no browse path. The configuration therefore gets a real menu reference to
            // refuse.
            var menu = new RecordNode(DeviceFixture.Data("menu", new Dictionary<string, object>
            {
                { "ConfigurationReference", menuInfo.NodeInfo.Data["ConfigurationReference"] },
                { "ConfigurationManager", _device.Manager },
                { "WorkspaceId", _device.Manager.GetWorkspaceHandle(WorkspaceId.Device) },
                { "AccessControlNode", _device.Device },
            }), null, new ReferenceProviderManager(), null);
            // A refused read still yields one result under the requested name, with the
            // configuration's ConfigurationStatusCode and a null value.
            var refused = Read(provider, menu, owner);
            Assert.Equal("IsModified", refused.AttributeName);
            Assert.False(refused.Status.IsSuccessful);
            Assert.IsType<Velledex.CCS.Common.Status.StatusCodes.ConfigurationStatusCode>(refused.Status.StatusData);
            Assert.Null(refused.AttributeValue);

            // The provider does not serve "Value". BeginReadAttributes throws ArgumentException
            // synchronously, so a null callback and state never matter.
            Assert.Throws<ArgumentException>(() => provider.BeginReadAttributes(new InternalReadSpecifier(menu, new List<string> { "Value" }, owner, new SystemId(DeviceFixture.DeviceName), null), null, null));
        }
    }
}
