/*
 * Exposes a single "Blocks" child reference for a topology element node. Both public lookups build
 * that same reference through GetReferenceInfo. TryGetReferenceInfo returns it only when the
 * browse name matches exactly, and GetAllReferenceInfos returns it when the filter accepts it. No
 * state is kept between calls.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using BrowseFiltering = Velledex.CCS.InformationModel.BrowseFiltering;
using Data = Velledex.CCS.InformationModel.Data;
using Nodes = Velledex.CCS.InformationModel.Fdi.Nodes;

public class BlocksReferenceProvider : IReferenceProvider
{
    /// <summary>
    /// The match is exact and case-sensitive. Any other name, null included, takes the default
    /// branch, leaves validRefInfo null and returns an UnknownNode status constructed with false.
    /// </summary>
    public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out Data.ReferenceInfo validRefInfo)
    {
        Status status;

        validRefInfo = null;

        switch (targetBrowseName)
        {
            case "Blocks":
                validRefInfo = GetReferenceInfo(sourceNode);

                status = new Status(null, default(StatusType), true);

                break;
            default:
            {
                status = new Status(StatusCodes.InformationModelStatus.UnknownNode, default(StatusType), false);
                break;
            }
        }

        return status;
    }

    public IEnumerable<Data.ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, Data.IFilter filter)
    {
        // The result holds zero or one item; an empty list means the filter rejected the blocks
        // reference.
        List<Data.ReferenceInfo> targetRefInfo = new List<Data.ReferenceInfo>();
        Data.ReferenceInfo refInfo = GetReferenceInfo(sourceNode);
        if (filter.Validate(refInfo))
        {
            targetRefInfo.Add(refInfo);
        }
        return targetRefInfo;
    }

    private Data.ReferenceInfo GetReferenceInfo(INode sourceNode)
    {
        // This is a direct cast, so a node that is not an ITopologyElementNode raises
        // InvalidCastException in both public methods.
        var topoNode = (ITopologyElementNode)sourceNode;

        // The target node's data carries the source element itself under "TopologyElement",
        // linking the block set back to the element it belongs to.
        var blockSetInfoData = new Dictionary<string, object>
                               {
                                   { "TopologyElement", topoNode }
                               };
        return new Data.ReferenceInfo(new BrowseFiltering.HasComponent(),
                                      new Data.NodeInfo(typeof(Nodes.BlockSetNode), "Blocks",
                                                        new Data.BaseObjectType(), blockSetInfoData)
                                     );
    }
}
