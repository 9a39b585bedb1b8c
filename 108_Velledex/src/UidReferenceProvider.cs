/*
 * Supplies the single fixed "UID" child of a ConfigurationNode3 without any stored state. Both
 * entry points build it with the same private method, using the node's own workspace, access
 * control node, menu type, configuration manager and block information.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Framework.Common;

public class UidReferenceProvider : IReferenceProvider
{
    #region Interface Implementation (IReferenceProvider)
    public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
    {
        var status = new Status(StatusCodes.InformationModelStatus.UnknownTarget);
        validRefInfo = null;

        switch (targetBrowseName)
        {
            // Only "UID" is recognised, and the cast sits inside this case. Any other name returns
            // UnknownTarget with a null reference and never checks the node type.
            case "UID":
                var resourceNode = (ConfigurationNode3)sourceNode;
                validRefInfo = this.BuildReferenceInfoForValueChild(resourceNode);
                status = new Status(null, default(StatusType), true);
                break;
        }

        return status;
    }

    public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
    {
        var childrenReferences = new List<ReferenceInfo>();

        // Here the cast is unconditional, so a node of another type throws. The list then holds
        // the UID reference or nothing, as the filter decides.
        var resourceNode = (ConfigurationNode3)sourceNode;
        var uidValueReferenceInfo = this.BuildReferenceInfoForValueChild(resourceNode);

        if (filter.Validate(uidValueReferenceInfo))
        {
            childrenReferences.Add(uidValueReferenceInfo);
        }

        return childrenReferences;
    }
    #endregion Interface Implementation (IReferenceProvider)

    #region Private Method

    /// <summary>
    /// Unlike the ResourceReferenceProviderBase subclasses, this passes no item definition, so the
    /// UID node receives only the five values taken from its parent.
    /// </summary>
    private ReferenceInfo BuildReferenceInfoForValueChild(ConfigurationNode3 accessor)
    {
        var additionalParameters = new Dictionary<string, object>
        {
            { "WorkspaceId", accessor.WorkspaceHandle },
            { "AccessControlNode", accessor.AccessControlNode },
            { "ResourceMenuTypeKey", accessor.ResourceMenuType },
            { "ConfigurationManager", accessor.ConfigurationManager },
            { "ResourceBlockInformationKey", accessor.BlockInformation }
        };

        return new ReferenceInfo(new HasComponentPrivate(),
                                 new NodeInfo(typeof(ResourceUidNode), "UID", new UidType(), additionalParameters));
    }

    #endregion Private Method
}
