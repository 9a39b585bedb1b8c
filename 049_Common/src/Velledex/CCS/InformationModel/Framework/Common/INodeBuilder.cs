/*
 * Contract for creating a node from a NodeInfo under a parent node. It can also delete, detach or
 * release a node, or remove its reference, by id.
 */
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.Framework.Common
{
    public interface INodeBuilder
    {
        INode CreateNode(NodeInfo nodeInfo, INode parentNode);

        void DeleteNode(NodeId nodeId);

        void DetachNode(NodeId nodeId);

        void RemoveReference(NodeId nodeId);

        void ReleaseNode(NodeId nodeId);
    }
}
