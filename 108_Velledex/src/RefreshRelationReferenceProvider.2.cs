using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Framework.Common;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;

/// <summary>
/// Reference Provider for the refresh relations of a set node: the lookup of one relation by name.
/// </summary>
public partial class RefreshRelationReferenceProvider
{
    /// <summary>
    /// Resolves one refresh relation of the set by its name; a failed lookup returns the configuration's status.
    /// </summary>
    public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
    {
        validRefInfo = null;
        GetItemByNameResult result = ConfigurationSynchronousWrapper.GetRefreshRelationByName((ISetNode)sourceNode, targetBrowseName, callContext);
        if (!result.Status.IsSuccessful)
        {
            return result.Status;
        }

        if (result.Item == null)
        {
            return new Status(StatusCodes.InformationModelStatus.BrowseNameInvalid, StatusType.Local, false);
        }

        validRefInfo = BuildReferenceInfo(sourceNode, result.Item);
        return new Status(null, StatusType.Local, true);
    }

    /// <summary>
    /// Builds the reference to a RefreshRelationNode, named by the relation, in the set's topology element context.
    /// </summary>
    private ReferenceInfo BuildReferenceInfo(INode sourceNode, Reference refreshRelation)
    {
        var topologyElement = ((ISetNode)sourceNode).TopologyElementNode;
        return ConfigurationReferenceProviderUtility.BuildReferenceInfo(
            refreshRelation,
            topologyElement.View.ConfigurationManager,
            topologyElement.View.AccessControlNode,
            ((IdedItem)refreshRelation.DdItem).Name,
            new NodeType(typeof(RefreshRelationType), typeof(RefreshRelationNode), typeof(HasComponent)),
            topologyElement.WorkspaceHandle);
    }
}
