using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Conventional.Client.Client;
using Velledex.CCS.Conventional.Core.External;
using Velledex.CCS.InformationModel.Bootstrapping;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;

namespace DeviceHost
{
    /// <summary>The host's conventional devices (no communication, no description): the settings' ConventionalDevice elements.</summary>
    public class ConventionalDeviceCollectionService : IConventionalDeviceCollectionService
    {
        private readonly DeviceHostSettings _settings;

        public ConventionalDeviceCollectionService(DeviceHostSettings settings)
        {
            _settings = settings;
        }

        public IEnumerable<SystemId> GetAllConventionalDevices() => _settings.ConventionalDevices.Select(id => new SystemId(id)).ToList();
    }

    /// <summary>
    /// What serves the conventional device views (041's providers open /Objects/ConventionalDeviceSet/&lt;id&gt;/Current/NonEdit and
    /// .../Current/Edit), registered with the started information model as its DeviceSet and TemplateSet are: the set under Objects,
    /// one node per conventional device of the host's list, its Current view and that view's NonEdit and Edit nodes. A conventional
    /// device has no description, so the view nodes have no children.
    /// </summary>
    public static class ConventionalDeviceSet
    {
        /// <summary>Registers the set's nodes and providers, if the host has conventional devices.</summary>
        public static void Register(InformationModelBootstrapper informationModel, IConventionalDeviceCollectionService devices, ILogger logger,
            IDeviceInformationService deviceInformation)
        {
            if (!devices.GetAllConventionalDevices().Any())
            {
                return;
            }
            Func<NodeData, INodeBuilder, IAddressSpace, BaseNode> Node<T>(Func<NodeData, INodeBuilder, IReferenceProviderManager, IAttributeProviderManager, T> create) where T : BaseNode =>
                (data, builder, addressSpace) => create(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformation));
            informationModel.NodeFactory.RegisterHandler(typeof(ConventionalDeviceSetNode), Node((d, b, r, a) => new ConventionalDeviceSetNode(d, b, r, a)));
            informationModel.NodeFactory.RegisterHandler(typeof(ConventionalDeviceNode), Node((d, b, r, a) => new ConventionalDeviceNode(d, b, r, a)));
            informationModel.NodeFactory.RegisterHandler(typeof(ConventionalViewNode), Node((d, b, r, a) => new ConventionalViewNode(d, b, r, a)));
            informationModel.NodeFactory.RegisterHandler(typeof(ModelNode), Node((d, b, r, a) => new ModelNode(d, b, r, a)));

            Register(informationModel, typeof(ObjectsNode), () => new ConventionalDeviceSetReferenceProvider());
            Register(informationModel, typeof(ConventionalDeviceSetNode), () => new ConventionalDeviceReferenceProvider(devices));
            Register(informationModel, typeof(ConventionalDeviceNode), () => new ConventionalCurrentViewReferenceProvider());
            Register(informationModel, typeof(ConventionalViewNode), () => new ConventionalNonEditViewReferenceProvider());
            Register(informationModel, typeof(ConventionalViewNode), () => new ConventionalEditViewReferenceProvider());
        }

        private static void Register<T>(InformationModelBootstrapper informationModel, Type nodeType, Func<T> create) where T : IReferenceProvider
        {
            informationModel.ReferenceProviderFactory.RegisterProvider(typeof(T), () => create());
            informationModel.AddressSpaceRegistration.RegisterReferenceProvider(new ReferenceProviderTypePackage { NodeTypes = new List<Type> { nodeType }, ProviderType = typeof(T) });
        }
    }

    /// <summary>The set of the host's conventional devices (/Objects/ConventionalDeviceSet).</summary>
    public class ConventionalDeviceSetNode : BaseNode
    {
        public ConventionalDeviceSetNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager)
            : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
        }
    }

    /// <summary>A conventional device of the set, named by its system id.</summary>
    public class ConventionalDeviceNode : BaseNode
    {
        public ConventionalDeviceNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager)
            : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
        }
    }

    /// <summary>A conventional device's Current view; its NonEdit and Edit nodes are plain model nodes.</summary>
    public class ConventionalViewNode : BaseNode
    {
        public ConventionalViewNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager)
            : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
        }
    }

    /// <summary>The "ConventionalDeviceSet" reference of the Objects node.</summary>
    public class ConventionalDeviceSetReferenceProvider : ObjectSetReferenceProvider<ConventionalDeviceSetNode>
    {
        public ConventionalDeviceSetReferenceProvider() : base(ConventionalConstants.ConventionalDeviceSet)
        {
        }
    }

    /// <summary>The "Current" view of a conventional device.</summary>
    public class ConventionalCurrentViewReferenceProvider : ObjectSetReferenceProvider<ConventionalViewNode>
    {
        public ConventionalCurrentViewReferenceProvider() : base("Current")
        {
        }
    }

    /// <summary>The "NonEdit" node of a conventional device's view.</summary>
    public class ConventionalNonEditViewReferenceProvider : ObjectSetReferenceProvider<ModelNode>
    {
        public ConventionalNonEditViewReferenceProvider() : base("NonEdit")
        {
        }
    }

    /// <summary>The "Edit" node of a conventional device's view.</summary>
    public class ConventionalEditViewReferenceProvider : ObjectSetReferenceProvider<ModelNode>
    {
        public ConventionalEditViewReferenceProvider() : base("Edit")
        {
        }
    }

    /// <summary>
    /// One reference per conventional device of the host's list, named by its system id (the SystemId kept in the node's data), as
    /// the device set's SystemReferenceProvider does for the host's devices.
    /// </summary>
    public class ConventionalDeviceReferenceProvider : IReferenceProvider
    {
        private readonly IConventionalDeviceCollectionService _devices;

        public ConventionalDeviceReferenceProvider(IConventionalDeviceCollectionService devices)
        {
            _devices = devices;
        }

        public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
        {
            var device = _devices.GetAllConventionalDevices().FirstOrDefault(d => d.ToString() == targetBrowseName);
            validRefInfo = device == null ? null : Reference(device);
            return device == null
                ? new Status(Velledex.CCS.Common.Status.StatusCodes.InformationModelStatus.BrowseNameInvalid, default(StatusType), false)
                : new Status(null, default(StatusType), true);
        }

        public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter) =>
            _devices.GetAllConventionalDevices().Select(Reference).Where(filter.Validate).ToList();

        private static ReferenceInfo Reference(SystemId device) =>
            new ReferenceInfo(new HasComponent(), new NodeInfo(typeof(ConventionalDeviceNode), device.ToString(), new DeviceType(), new Dictionary<string, object> { { "SystemId", device } }));
    }
}
