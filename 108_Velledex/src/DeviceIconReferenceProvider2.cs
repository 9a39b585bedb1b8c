/*
 * Exposes a single "ResourceDeviceIcon" image child under a topology element, built from the
 * device icon path that resourceFileService returns for the element's access control SystemId.
 * Both entry points repeat the same path lookup and put the path and SystemId into the image
 * node's parameters. They differ when no path is found, as noted below.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces;

public class DeviceIconReferenceProvider2 : IReferenceProvider
{
    private readonly IResourceFileService resourceFileService;

    #region Constructor
    public DeviceIconReferenceProvider2(IResourceFileService resourceFileService)
    {
        this.resourceFileService = resourceFileService;
    }
    #endregion

    #region IReferenceProvider

    public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
    {
        var status = new Status(StatusCodes.InformationModelStatus.UnknownTarget);
        // The cast runs before the browse name is checked, so a source node that is not an
        // ITopologyElementNode throws InvalidCastException for every name, including unknown ones.
        ITopologyElementNode resourceNode = (ITopologyElementNode)sourceNode;
        validRefInfo = null;

        // Only "ResourceDeviceIcon" is recognised; any other name falls through and returns
        // UnknownTarget with validRefInfo still null.
        switch (targetBrowseName)
        {
            case "ResourceDeviceIcon":
                if (!this.resourceFileService.TryGetDeviceIconImagePath(resourceNode.View.AccessControlNode.SystemId, out var resourceImagePath))
                {
                    // When no icon path exists the call still reports OK, but validRefInfo stays
                    // null, so callers must check the out value and not only the status.
                    status = new Status(StatusCodes.CommonStatus.OK);
                }
                else
                {
                    // "SystemId" is the access control node's SystemId, the same value used to look up the
                    // path.
                    var additionalParameters = new Dictionary<string, object>
                    {
                        { "ResourceImagePathKey", resourceImagePath },
                        { "SystemId", resourceNode.View.AccessControlNode.SystemId },
                    };
                    var targetNodeInfo = new NodeInfo(typeof(Velledex.CCS.InformationModel.Fdi.Nodes.ResourceImageNode), "ResourceDeviceIcon", new ImageType(), additionalParameters);
                    validRefInfo = new ReferenceInfo(new HasComponentPrivate(), targetNodeInfo);
                    // This is the same success status that the other providers here return after
                    // building a reference.
                    status = new Status(null, default(StatusType), true);
                }
                break;
        }

        return status;
    }

    public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
    {
        var resourceNode = (ITopologyElementNode)sourceNode;
        var references = new List<ReferenceInfo>();
        // This reference carries no parameters. Unlike TryGetReferenceInfo, it is kept and offered
        // to the filter even when no icon path is found.
        var deviceIconReferenceInfo = new ReferenceInfo(
                        new HasComponentPrivate(),
                        new NodeInfo(typeof(Velledex.CCS.InformationModel.Fdi.Nodes.ResourceImageNode),
                                         "ResourceDeviceIcon",
                                         new ImageType()));

        if (this.resourceFileService.TryGetDeviceIconImagePath(resourceNode.View.AccessControlNode.SystemId, out var resourceImagePath))
        {
            var additionalParameters = new Dictionary<string, object>
                {
                    { "ResourceImagePathKey", resourceImagePath },
                    { "SystemId", resourceNode.View.AccessControlNode.SystemId },
                };
            var targetNodeInfo = new NodeInfo(typeof(Velledex.CCS.InformationModel.Fdi.Nodes.ResourceImageNode), "ResourceDeviceIcon", new ImageType(), additionalParameters);
            deviceIconReferenceInfo = new ReferenceInfo(new HasComponentPrivate(), targetNodeInfo);
        }

        // The returned list therefore holds zero or one entry, and the filter alone decides which.
        if (filter.Validate(deviceIconReferenceInfo))
        {
            references.Add(deviceIconReferenceInfo);
        }

        return references;
    }
    #endregion Interface Implementation (IReferenceProvider)
}
