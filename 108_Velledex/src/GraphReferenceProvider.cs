/*
 * Exposes graph items held in a reference store as browsable references of a configuration node.
 * Both methods query the store by the source node's id, keep only graph candidates whose item is a
 * Graph, and build each ReferenceInfo through the shared utility with a fixed graph node type. The
 * lookup matches one browse name and reports success in its status, while the enumeration applies
 * the caller's filter.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Framework.Common;

public class GraphReferenceProvider : IReferenceProvider
{
    /// <summary>
    /// Supplies the candidates; the provider keeps no other state, so each call reflects what the
    /// store holds at that moment.
    /// </summary>
    private readonly IReferenceStore m_configurationStore;

    public GraphReferenceProvider(IReferenceStore uidContext)
    {
        m_configurationStore = uidContext;
    }

    public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
    {
        validRefInfo = null;
        // The cast throws if the source node is not a configuration node; its manager and
        // access-control node feed the builder.
        var configNode = (IConfigurationNode)sourceNode;
        // Returned when no matching graph is found, with validRefInfo left null; its false flag
        // marks the miss.
        var status = new Status(StatusCodes.InformationModelStatus.InvalidParentNode, StatusType.OK, false);
        if (m_configurationStore.TryGetReference(sourceNode.NodeId, targetBrowseName, out var root))
        {
            // A candidate of another type, or one whose item is not a Graph, is treated as not
            // found.
            if (root is GraphReferenceCandidate graph && graph.Item.DdItem is Graph)
            {
                // The workspace handle is taken from the candidate, not from the source node.
                validRefInfo = ConfigurationReferenceProviderUtility.BuildReferenceInfo(graph.Item,
                    configNode.ConfigurationManager,
                    configNode.AccessControlNode,
                    ((BookmarkEntry)graph).BrowseName,
                    new NodeType(typeof(GraphType), typeof(GraphNode), typeof(HasComponentPrivate)),
                    graph.WorkspaceHandle);

                status = new Status(null, StatusType.OK, true);
            }
        }

        return status;
    }

    public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
    {
        List<ReferenceInfo> referenceInfos = new List<ReferenceInfo>();
        var configNode = (IConfigurationNode)sourceNode;

        foreach (var root in m_configurationStore.GetReferencesById(sourceNode.NodeId))
        {
            if (root is GraphReferenceCandidate graph && graph.Item.DdItem is Graph)
            {
                var refInfo = ConfigurationReferenceProviderUtility.BuildReferenceInfo(graph.Item,
                    configNode.ConfigurationManager,
                    configNode.AccessControlNode,
                    ((BookmarkEntry)graph).BrowseName,
                    new NodeType(typeof(GraphType), typeof(GraphNode), typeof(HasComponentPrivate)),
                    graph.WorkspaceHandle);

                // References the filter rejects are dropped; if the store returns no graph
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
