using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;

/// <summary>
/// Holds the nodes of the address space by node id; the node builder registers every node it
/// builds, and the address space looks nodes up here.
/// </summary>
public interface INodeRegistry
{
    INode GetNode(NodeId nodeId);

    INode GetNodeBySystemId(SystemId systemId);

    /// <summary>
    /// Registers the node under the parent; returns the node already registered for the same
    /// browse path, if there is one.
    /// </summary>
    INode RegisterNode(INode node, INode parent);

    INode RemoveNode(NodeId nodeId);

    void DeleteNode(NodeId nodeId);

    void MoveNodeToObsolete(NodeId nodeId);

    void RemoveObsoleteNode(NodeId nodeId);

    void RemoveFromParents(NodeId nodeId);

    void DetachFromParents(NodeId nodeId);

    void SetRunningState(NodeId nodeId, bool running);
}
