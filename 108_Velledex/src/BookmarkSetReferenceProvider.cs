/*
 * Exposes a single "BookmarkSet" child reference for a topology element node, typed as
 * HasComponentPrivate rather than plain HasComponent. Both public lookups build it fresh through
 * GetReferenceInfo. TryGetReferenceInfo returns it only for that exact browse name, and
 * GetAllReferenceInfos returns it when the filter validates it. No state is kept between calls.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using BrowseFiltering = Velledex.CCS.InformationModel.BrowseFiltering;
using Data = Velledex.CCS.InformationModel.Data;
using Nodes = Velledex.CCS.InformationModel.Fdi.Nodes;

public class BookmarkSetReferenceProvider : IReferenceProvider
{
    public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out Data.ReferenceInfo referenceInfo)
    {
        Status status;

        referenceInfo = null;

        // Any other browse name, null included, leaves referenceInfo null and yields an
        // UnknownNode status constructed with false.
        switch (targetBrowseName)
        {
            case "BookmarkSet":
                referenceInfo = GetReferenceInfo(sourceNode);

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
        // The returned list holds zero or one reference; it is empty when the filter rejects the
        // bookmark set.
        List<Data.ReferenceInfo> targetRefInfo = new List<Data.ReferenceInfo>();

        {
            Data.ReferenceInfo refInfo = GetReferenceInfo(sourceNode);

            if (filter.Validate(refInfo))
            {
                targetRefInfo.Add(refInfo);
            }
        }

        return targetRefInfo;
    }

    private Data.ReferenceInfo GetReferenceInfo(INode aNode)
    {
        // This is a direct cast that throws InvalidCastException for a node that is not a topology
        // element. Unlike the blocks reference, only two of the element's values are passed on
        // here, not the element itself.
        var topoNode = (ITopologyElementNode)aNode;

        // The element's WorkspaceHandle is passed on under the key "WorkspaceId", and its
        // View under "ViewNodeKey"; BookmarkSetNode reads these keys.
        var refInfoData = new Dictionary<string, object>
                          {
                              { "ViewNodeKey",     topoNode.View },
                              { "WorkspaceId",     topoNode.WorkspaceHandle }
                          };

        // The browse name given here must stay equal to the case label in TryGetReferenceInfo, so
        // that a lookup by name and a full enumeration describe the same child node.
        return new Data.ReferenceInfo(new BrowseFiltering.HasComponentPrivate(),
                                      new Data.NodeInfo(typeof(Nodes.BookmarkSetNode), "BookmarkSet",
                                                        new Data.BaseObjectType(), refInfoData)
                                     );
    }
}
