/*
 * Holds a node's identity: its id, its parent's id, its child ids and a name. Each is set and read
 * back through a get/set pair that stores the value as given, with no checks.
 */
using System.Collections.Generic;
using Velledex.CCS.InformationModel.Data;

public class NodeIdentity
{
    NodeId _nodeId;
    NodeId _parentNodeId;
    IEnumerable<NodeId> _nodeChildIds;
    string _typeIdentifier;

    public NodeId GetId()
    {
        return _nodeId;
    }

    public void SetId(NodeId a_NodeId)
    {
        _nodeId = a_NodeId;
    }

    public NodeId GetParentId()
    {
        return _parentNodeId;
    }

    public void SetParentId(NodeId a_ParentNodeId)
    {
        _parentNodeId = a_ParentNodeId;
    }

    public IEnumerable<NodeId> GetChildIds()
    {
        return _nodeChildIds;
    }

    public void SetChildIds(IEnumerable<NodeId> a_ChildIds)
    {
        _nodeChildIds = a_ChildIds;
    }

    public string GetName()
    {
        return _typeIdentifier;
    }

    /// <summary>
    /// The name is kept in _typeIdentifier.
    /// </summary>
    public void SetName(string a_Name)
    {
        _typeIdentifier = a_Name;
    }
}
