using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Framework.Common;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;

/// <summary>
/// The lookup and reference building shared by the reference providers of a set node's relations (refresh and unit
/// relations): each relation is a node of the provider's relation type, named by the relation, in the set's topology
/// element context.
/// </summary>
public abstract class SetRelationReferenceProviderBase
{
    private readonly Type _relationType;
    private readonly Type _relationNodeType;
    private readonly Func<ISetNode, string, CallContext, GetItemByNameResult> _getRelationByName;

    /// <param name="relationType">The node type's type definition (e.g. RefreshRelationType).</param>
    /// <param name="relationNodeType">The node class (e.g. RefreshRelationNode).</param>
    /// <param name="getRelationByName">The configuration's lookup of one relation of the set by name.</param>
    protected SetRelationReferenceProviderBase(Type relationType, Type relationNodeType, Func<ISetNode, string, CallContext, GetItemByNameResult> getRelationByName)
    {
        _relationType = relationType;
        _relationNodeType = relationNodeType;
        _getRelationByName = getRelationByName;
    }

    /// <summary>
    /// Resolves one relation of the set by its name; a failed lookup returns the configuration's status.
    /// </summary>
    public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
    {
        validRefInfo = null;
        GetItemByNameResult result = _getRelationByName((ISetNode)sourceNode, targetBrowseName, callContext);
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
    /// Builds the reference to the relation's node, named by the relation, in the set's topology element context.
    /// </summary>
    protected ReferenceInfo BuildReferenceInfo(INode sourceNode, Reference relation)
    {
        var topologyElement = ((ISetNode)sourceNode).TopologyElementNode;
        return ConfigurationReferenceProviderUtility.BuildReferenceInfo(
            relation,
            topologyElement.View.ConfigurationManager,
            topologyElement.View.AccessControlNode,
            ((IdedItem)relation.DdItem).Name,
            new NodeType(_relationType, _relationNodeType, typeof(HasComponent)),
            topologyElement.WorkspaceHandle);
    }
}
