using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Framework.Common;
using System;
using System.Collections.Generic;

/// <summary>
/// Provides the block references of a block set holder node.
/// </summary>
public class BlockReferenceProvider : IReferenceProvider
{
    /// <summary>
    /// Gets the specified reference.
    /// </summary>
    /// <param name="sourceNode">The source node.</param>
    /// <param name="targetBrowseName">Name of the target browse.</param>
    /// <param name="callContext">The call context.</param>
    /// <param name="validRefInfo">The valid reference information.</param>
    /// <returns></returns>
    public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
    {
        // Stays null whenever the lookup fails, so callers must check the returned status first.
        validRefInfo = null;

        // The source node must implement IBlockSetHolder, or the cast throws.
        var blockByNameResponse = ConfigurationSynchronousWrapper.GetBlockByName((IBlockSetHolder)sourceNode, 
            targetBrowseName, callContext);

        // An unknown name is reported as an informational BadNoDataAvailable status rather than
        // thrown, unlike GetAllReferenceInfos.
        if (!blockByNameResponse.Status.IsSuccessful)
        {
            return new Status(StatusCodes.InformationModelStatus.BadNoDataAvailable,
                StatusType.Informational, false);
        }

        var childRefInfo = ConstructChildReferenceInfo(sourceNode, (BlockReference)blockByNameResponse.Block,
            new HasComponent(), typeof(BlockNode), targetBrowseName);

        validRefInfo = childRefInfo;

        // A success status with no status code means the block was found.
        return new Status(null, StatusType.Informational, true);
    }

    /// <summary>
    /// Helps to get all child reference infos for a node at one level using the configure manager.
    /// </summary>
    /// <param name="sourceNode"></param>
    /// <param name="callContext"></param>
    /// <param name="filter"></param>
    /// <returns></returns>
    public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, 
        IFilter filter)
    {
        var referenceInfos = default(List<ReferenceInfo>);
        var getBlockSetResult = ConfigurationSynchronousWrapper.GetBlockSet((IBlockSetHolder)sourceNode, callContext);

        if (!getBlockSetResult.Status.IsSuccessful)
        {
            // A failed block-set read is thrown with its original status, so no partial list is
            // ever returned.
            throw new StatusException(getBlockSetResult.Status, $"Bad status attempting to BeginGetBlockSet for Node {sourceNode.BrowseName}, with status {getBlockSetResult.Status}");
        }

        referenceInfos = new List<ReferenceInfo>();
        foreach (BlockReference blockReference in getBlockSetResult.Blocks)
        {
            var blockBrowseName = blockReference.BlockName;
            var referenceInfo = ConstructChildReferenceInfo(sourceNode, blockReference, new HasComponent(), typeof(BlockNode), blockBrowseName);
            // Only blocks the filter accepts are returned, so an empty list can mean no blocks or
            // none passed. The filter must not be null.
            if (filter.Validate(referenceInfo))
            {
                referenceInfos.Add(referenceInfo);
            }
        }

        return referenceInfos;
    }

    /// <summary>
    /// Constructs the child reference information.
    /// </summary>
    /// <param name="sourceNode">The source node.</param>
    /// <param name="blockReference">The block reference.</param>
    /// <param name="referenceType">Type of the reference.</param>
    /// <param name="type">The type.</param>
    /// <param name="blockBrowseName">Name of the block browse.</param>
    /// <returns></returns>
    private ReferenceInfo ConstructChildReferenceInfo(INode sourceNode, BlockReference blockReference, BaseReferenceType referenceType,
        Type type, string blockBrowseName)
    {
        // The source node must implement both IBlockSetHolder and ISetNode, or one of these casts
        // throws.
        var blockSetHolder = (IBlockSetHolder)sourceNode;
        var setNode = (ISetNode)blockSetHolder;
        // A new dictionary is built per child, so no two child nodes share data. The block
        // reference itself travels under "ConfigurationReference".
        var childData = new Dictionary<string, object>
        {
            { "ViewNodeKey", setNode.TopologyElementNode.View },
            { "WorkspaceId", setNode.TopologyElementNode.WorkspaceHandle },
            { "ConfigurationReference", blockReference },
            { "ConfigurationManager", setNode.TopologyElementNode.View.ConfigurationManager },
            { "AccessControlNode", setNode.TopologyElementNode.View.AccessControlNode }};

        var childRefInfo = new ReferenceInfo(referenceType,
            new NodeInfo(type, blockBrowseName, new BlockType(), childData));

        return childRefInfo;
    }
}
