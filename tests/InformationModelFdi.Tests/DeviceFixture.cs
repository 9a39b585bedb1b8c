using System;
using System.Collections.Generic;
using DeviceHost;
using HostRigs;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Xunit;

// Every class's fixture starts its own stack over the one simulated PT-301: classes run one after the other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace InformationModelFdi.Tests
{
    /// <summary>
    /// DeviceHost's stack as it ships (DeviceHost.settings.xml) with the simulated HART device PT-301, the device's online
    /// configuration made through the configuration engine (ConfigurationFactory.CreateConfiguration), and the device's
    /// device node, online view node and NonEdit workspace node over that configuration manager, each made from the node
    /// data its reference provider gives (the device: SystemId, as SystemReferenceProvider writes it; the view:
    /// ConfigurationManager and AccessControlNode, as ViewReferenceProvider writes them; the workspace: ViewNodeKey,
    /// WorkspaceId and ReferenceIdentifierKey, as NonEditWorkspaceReferenceProvider's ReferenceInfoFactory writes them).
    /// </summary>
    public sealed class DeviceFixture : StartedDeviceStack
    {
        public const string DeviceName = "PT-301";
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(90);

        public DeviceFixture()
            : base("InformationModelFdi.Tests")
        {
            Created = Stack.ConfigurationFactory.CreateConfiguration(new CreateConfigurationSpecifier(new DeviceOnlineView(new SystemId(DeviceName)), NewContext(), Prompts, null));
            if (Created.ConfigurationManager != null)
            {
                Device = new DeviceNode(Data(DeviceName, new Dictionary<string, object> { { "SystemId", new SystemId(DeviceName) } }, "/Objects/DeviceSet"), null, new ReferenceProviderManager(), null, null,
                    Stack.Logger, Stack.Notifications, null, new ActivityTrackerProvider(Stack.Logger));
                View = new OnlineViewNode(Data("Online", new Dictionary<string, object>
                {
                    { "ConfigurationManager", Manager },
                    { "AccessControlNode", Device },
                }, Device.BrowsePath), null, new ReferenceProviderManager(), null);
                Workspace = new NonEditWorkspaceNode(Data("NonEdit", new Dictionary<string, object>
                {
                    { "ViewNodeKey", View },
                    { "WorkspaceId", Manager.GetWorkspaceHandle(WorkspaceId.Device) },
                    { "ReferenceIdentifierKey", Manager.Identifier },
                }, View.BrowsePath), null, new ReferenceProviderManager(), null);
            }
        }

        public ActionConfigureCallback Prompts { get; } = new ActionConfigureCallback();

        public CreateConfigurationResult Created { get; }

        public IConfigurationManager Manager => Created.ConfigurationManager;

        public DeviceNode Device { get; }

        public OnlineViewNode View { get; }

        public NonEditWorkspaceNode Workspace { get; }

        public static CallContext NewContext() => new CallContext(new UserContext("operator"), "en", 0, "operator");

        /// <summary>Node data as the node builder hands it to a node's constructor.</summary>
        public static NodeData Data(string browseName, IDictionary<string, object> data, string parentPath = "") => new NodeData
        {
            NodeId = new NodeId(Guid.NewGuid().ToString("N")),
            BrowseName = browseName,
            BrowsePath = parentPath + "/" + browseName,
            Data = data,
        };

        protected override void BeforeShutdown()
        {
            (Manager as IDisposable)?.Dispose();
        }
    }
}
