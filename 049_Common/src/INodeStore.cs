/*
 * Contract for a store of nodes. Nodes are looked up by NodeId or by SystemId, and a child node is
 * added under a parent node. Other methods change a node's state by its id: activate or
 * deactivate, freeze or thaw, touch, and enable or disable.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;

public interface INodeStore
{
    INode FindNodeById(NodeId nodeId);

    INode FindNodeBySystemId(SystemId systemId);

    INode AddChildNode(INode parentNode, INode childNode);

    INode GetNode(NodeId nodeId);

    void ActivateNode(NodeId nodeId);

    void DeactivateNode(NodeId nodeId);

    void FreezeNode(NodeId nodeId);

    void ThawNode(NodeId nodeId);

    void TouchNode(NodeId nodeId);

    void SetNodeEnabled(NodeId nodeId, bool enabled);
}
