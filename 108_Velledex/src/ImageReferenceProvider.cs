/*
 * Exposes image links from a reference store as browsable references of a configuration node. Both
 * methods look up candidates by the source node's id, keep only image candidates, and build each
 * ReferenceInfo through the utility's image-link builder with a fixed image node type. The lookup
 * matches one browse name and signals success in its status, while the enumeration collects every
 * image candidate the filter accepts.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Framework.Common;

public class ImageReferenceProvider : IReferenceProvider
{
    private readonly IReferenceStore m_configurationStore;

    public ImageReferenceProvider(IReferenceStore uidContext)
    {
        m_configurationStore = uidContext;
    }

    public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
    {
        validRefInfo = null;
        // The source node must be a ConfigNodeAdapter, which the calls below use as an
        // IConfigurationNode; any other node type makes this cast throw.
        var configNode = (ConfigNodeAdapter)sourceNode;

        // Returned when the browse name is unknown or maps to a non-image candidate, with
        // validRefInfo left null; its false flag marks the miss.
        var status = new Status(StatusCodes.InformationModelStatus.Generic, StatusType.OK, false);
        if (m_configurationStore.TryGetReference(sourceNode.NodeId, targetBrowseName, out var root))
        {
            // Unlike the graph provider, there is no check here on the type of the item's DdItem.
            if (root is ImageReferenceCandidate image)
            {
                // Image links also carry the parent menu style, which the graph builder does
                // not take.
                validRefInfo = ConfigurationReferenceProviderUtility.BuildImageLinkReferenceInfo(image.Item,
                    ((IConfigurationNode)configNode).ConfigurationManager,
                    ((IConfigurationNode)configNode).AccessControlNode,
                    ((BookmarkEntry)image).BrowseName,
                    new NodeType(typeof(ImageType), typeof(ImageNode), typeof(HasComponentPrivate)),
                    ((IConfigurationNode)configNode).WorkspaceHandle,
                    image.ParentMenuStyle);

                status = new Status(null, StatusType.OK, true);
            }
        }

        return status;
    }

    public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
    {
        List<ReferenceInfo> referenceInfos = new List<ReferenceInfo>();
        // The same cast as in the lookup, so a node that is not a ConfigNodeAdapter throws before
        // the store is queried.
        var configNode = (ConfigNodeAdapter)sourceNode;

        foreach (var root in m_configurationStore.GetReferencesById(sourceNode.NodeId))
        {
            if (root is ImageReferenceCandidate image)
            {
                var refInfo = ConfigurationReferenceProviderUtility.BuildImageLinkReferenceInfo(image.Item,
                    ((IConfigurationNode)configNode).ConfigurationManager,
                    ((IConfigurationNode)configNode).AccessControlNode,
                    ((BookmarkEntry)image).BrowseName,
                    new NodeType(typeof(ImageType), typeof(ImageNode), typeof(HasComponentPrivate)),
                    ((IConfigurationNode)configNode).WorkspaceHandle,
                    image.ParentMenuStyle);

                // Candidates the filter rejects are skipped; when the store returns no image
                // candidates, the list comes back empty.
                if (filter.Validate(refInfo))
                {
                    referenceInfos.Add(refInfo);
                }
            }
        }

        return referenceInfos;
    }
}
