/*
 * Supplies reference providers that tell the information model which child references a node
 * exposes. Two providers each offer one fixed child: a "Link" reference built from the source
 * node's configuration and image data, and an "Objects" component. Each answers a lookup by browse
 * name and also lists its single reference through a caller-supplied filter. The other two
 * subclass a generic view provider, passing "Offline" or "Online" to the base and creating the
 * matching device view.
 */
using System.Collections.Generic;

using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Implementation.Actions;

using Velledex.CCS.Fdi.Core;

public class OfflineLinkReferenceProvider : IReferenceProvider
{
    public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
    {
        // Both casts run before the browse name is checked, so a source node that is not both an
        // IConfigurationReferenceNode and an IImageNode throws InvalidCastException even for an
        // unknown name.
        var node = (IConfigurationReferenceNode)sourceNode;
        var imageNode = (IImageNode)sourceNode;
        validRefInfo = null;
        switch (targetBrowseName)
        {
            case "Link":
                // Built with the same arguments as in GetAllReferenceInfos, so the two methods
                // must be changed together to keep lookup and listing in step.
                validRefInfo = ConfigurationReferenceProviderUtility.BuildImageLinkReferenceInfo(node.ConfigurationReference, node.ConfigurationManager, node.AccessControlNode, "Link", new NodeType(typeof(LinkType), typeof(LinkNode), typeof(HasComponentPrivate)), node.WorkspaceHandle, imageNode.ParentMenuStyle);
                return new Status(null, default(StatusType), true);
            default:
                // An unknown name gets a false status with the default status code, and
                // validRefInfo stays null.
                return new Status(default(StatusCodes.InformationModelStatus), default(StatusType), false);
        }
    }

    public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
    {
        var node = (IConfigurationReferenceNode)sourceNode;
        var imageNode = (IImageNode)sourceNode;
        var list = new List<ReferenceInfo>();
        var refInfo = ConfigurationReferenceProviderUtility.BuildImageLinkReferenceInfo(node.ConfigurationReference, node.ConfigurationManager, node.AccessControlNode, "Link", new NodeType(typeof(LinkType), typeof(LinkNode), typeof(HasComponentPrivate)), node.WorkspaceHandle, imageNode.ParentMenuStyle);
        // The reference is always built; the filter only decides whether the returned list holds
        // that one item or is empty.
        if (filter.Validate(refInfo))
        {
            list.Add(refInfo);
        }
        return list;
    }
}

public class ObjectsReferenceProvider : IReferenceProvider
{
    public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo referenceInfo)
    {
        switch (targetBrowseName)
        {
            case "Objects":
            referenceInfo = new ReferenceInfo(new HasComponent(), new NodeInfo(typeof(ObjectsNode), "Objects", new BaseObjectType()));
            return new Status(null, default(StatusType), true);
            default:
            referenceInfo = null;
            // Any name other than "Objects" reports BrowseNameNotFound and leaves referenceInfo
            // null.
            return new Status(StatusCodes.InformationModelStatus.BrowseNameNotFound, default(StatusType), false);
        }
    }

    public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
    {
        var list = new List<ReferenceInfo>();
        // A new ReferenceInfo is created on every call, matching the one returned for "Objects" by
        // TryGetReferenceInfo.
        ReferenceInfo referenceInfo = new ReferenceInfo(new HasComponent(), new NodeInfo(typeof(ObjectsNode), "Objects", new BaseObjectType()));
        if (filter.Validate(referenceInfo))
        {
            list.Add(referenceInfo);
        }
        return list;
    }
}
public class OfflineViewReferenceProvider : ViewReferenceProvider<OfflineViewNode>
{
    public OfflineViewReferenceProvider(IUnsolicitedUiDeviceActionManager externalServiceDeviceManager) : base("Offline", externalServiceDeviceManager) { }

    /// <summary>
    /// Supplies a DeviceOfflineView for the given system id.
    /// </summary>
    protected override IView CreateView(SystemId systemId)
    {
        return new DeviceOfflineView(systemId);
    }
}

public class OnlineViewReferenceProvider : ViewReferenceProvider<OnlineViewNode>
{
    public OnlineViewReferenceProvider(IUnsolicitedUiDeviceActionManager externalServiceDeviceManager) : base("Online", externalServiceDeviceManager) { }

    protected override IView CreateView(SystemId systemId)
    {
        // Supplies a DeviceOnlineView for the given system id, mirroring the offline provider.
        return new DeviceOnlineView(systemId);
    }
}
