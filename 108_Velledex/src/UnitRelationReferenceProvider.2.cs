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
/// Reference Provider for the unit relations of a set node: the lookup of one relation by name.
/// </summary>
public partial class UnitRelationReferenceProvider
{
    /// <summary>
    /// Resolves one unit relation of the set by its name; a failed lookup returns the configuration's status.
    /// </summary>
    public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
    {
        validRefInfo = null;
        GetItemByNameResult result = ConfigurationSynchronousWrapper.GetUnitRelationByName((ISetNode)sourceNode, targetBrowseName, callContext);
        if (!result.Status.IsSuccessful)
        {
            return result.Status;
        }

        if (result.Item == null)
        {
            return new Status(StatusCodes.InformationModelStatus.BrowseNameInvalid, StatusType.Local, false);
        }

        validRefInfo = TryBuildReference(sourceNode, result.Item);
        return new Status(null, StatusType.Local, true);
    }

    /// <summary>
    /// Builds the reference to a UnitRelationNode, named by the relation, in the set's topology element context.
    /// </summary>
    private ReferenceInfo TryBuildReference(INode sourceNode, Reference unitRelation)
    {
        var topologyElement = ((ISetNode)sourceNode).TopologyElementNode;
        return ConfigurationReferenceProviderUtility.BuildReferenceInfo(
            unitRelation,
            topologyElement.View.ConfigurationManager,
            topologyElement.View.AccessControlNode,
            ((IdedItem)unitRelation.DdItem).Name,
            new NodeType(typeof(UnitRelationType), typeof(UnitRelationNode), typeof(HasComponent)),
            topologyElement.WorkspaceHandle);
    }
}
