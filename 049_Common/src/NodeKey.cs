/*
 * Identifies a node by its node id plus a key string, and also holds a system id that plays no
 * part in matching. Equals, the static AreEqual and GetHashCode all use only the node's NodeId and
 * the key. So two keys that differ only in system id count as the same, for example in a
 * dictionary.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using System;

/// <summary>
/// This class defines a key that identifies a node within a system.
/// </summary>
public class NodeKey : IEquatable<NodeKey>
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="systemId">System id</param>
    /// <param name="node">Node</param>
    /// <param name="key">Key</param>
    public NodeKey(SystemId systemId, INode node, string key)
    {
        SetSystemId(systemId);
        SetNode(node);
        SetKey(key);
    }

    // Properties

    public INode GetNode()
    {
        return node;
    }

    public void SetNode(INode value)
    {
        node = value;
    }

    public string GetKey()
    {
        return key;
    }

    public void SetKey(string value)
    {
        key = value;
    }

    public SystemId GetSystemId()
    {
        return systemId;
    }

    public void SetSystemId(SystemId value)
    {
        systemId = value;
    }

    // Methods

    public bool Equals(NodeKey other)
    {
        return AreEqual(this, other);
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }
        if (ReferenceEquals(this, obj))
        {
            return true;
        }
        // Needs an exact runtime type match, so a subclass instance never equals a plain NodeKey
        // here.
        if (obj.GetType() != GetType())
        {
            return false;
        }
        return Equals((NodeKey)obj);
    }

    public override int GetHashCode()
    {
        // Uses the same two parts as AreEqual, so keys that are equal always hash alike. Keep node
        // and key unchanged while the object is stored as a hash key.
        return GetNode().NodeId.GetHashCode() ^ GetKey().GetHashCode();
    }

    public static bool AreEqual(NodeKey left, NodeKey right)
    {
        if (ReferenceEquals(left, right))
        {
            return true;
        }
        if (ReferenceEquals(left, null) || ReferenceEquals(right, null))
        {
            return false;
        }
        // Two different INode objects with the same NodeId still match.
        if (!(left.GetNode().NodeId == right.GetNode().NodeId))
        {
            return false;
        }
        // String equality here is ordinal and case-sensitive, so the keys "A" and "a" differ.
        return left.GetKey() == right.GetKey();
    }

    public static bool AreUnequal(NodeKey left, NodeKey right)
    {
        return !AreEqual(left, right);
    }

    // Fields

    private INode node;

    private string key;

    private SystemId systemId;
}
