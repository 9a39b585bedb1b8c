/*
 * Keeps a thread-safe index of information-model nodes by NodeId and by browse path, and handles
 * their lookup, registration and recursive removal. Every public operation takes the monitor on
 * _nodeDictionary, which also guards the other two maps, and since C# locks are re-entrant the
 * nested and recursive calls do not deadlock. Deleting a node first deletes every node its
 * references point to, then marks and notifies the node before dropping it from both maps.
 * MoveNodeToObsolete follows the same path, except that a locked ActionType node is parked in
 * _obsoleteNodes and left registered until RemoveObsoleteNode deletes it. SetRunningState sets
 * that lock flag.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

public class NodeRegistry : INodeRegistry
{
    private readonly ILogger _logger;
    private readonly Dictionary<NodeId, INode> _nodeDictionary = new Dictionary<NodeId, INode>();
    /// <summary>
    /// Despite its name, this map is keyed by each node's BrowsePath, and RegisterNode uses it to
    /// detect a path that is already taken.
    /// </summary>
    private readonly Dictionary<string, INode> _systemIdDictionary = new Dictionary<string, INode>();
    /// <summary>
    /// Holds locked action nodes whose removal is deferred; they remain in both other maps until
    /// RemoveObsoleteNode deletes them.
    /// </summary>
    private readonly Dictionary<NodeId, INode> _obsoleteNodes = new Dictionary<NodeId, INode>();

    public NodeRegistry(ILogger logger)
    {
        _logger = logger;
    }

    public INode GetNode(NodeId nodeId)
    {
        INode node;

        lock (_nodeDictionary)
        {
            if (_nodeDictionary.ContainsKey(nodeId))
            {
                node = _nodeDictionary[nodeId];
            }
            else
            {
                throw new StatusException(new Status(StatusCodes.InformationModelStatus.InformationModelNotFound), string.Format("Node ID not found in registry NodeID: {0}", nodeId));
            }
        }

        return node;
    }

    /// <summary>
    /// Scans every registered node linearly, considering only IAccessControlNode instances, and
    /// returns the first match in dictionary enumeration order.
    /// </summary>
    public INode GetNodeBySystemId(SystemId systemId)
    {
        INode result = null;

        lock (_nodeDictionary)
        {
            var nodeCollection = _nodeDictionary.Values;
            foreach (var node in nodeCollection)
            {
                if (node is IAccessControlNode acnode && acnode.SystemId == systemId)
                {
                    result = node;
                    break;
                }
            }
        }

        if (result == null)
        {
            throw new StatusException(new Status(StatusCodes.InformationModelStatus.InformationModelNotFound), string.Format("Node not found in registry SystemId: {0}", systemId));
        }

        return result;
    }

    /// <summary>
    /// If the browse path is already registered, the existing node is returned and the passed node
    /// is discarded, so callers should use the return value rather than their argument.
    /// </summary>
    public INode RegisterNode(INode node, INode parent)
    {
        INode obsoleteNode;

        lock (_nodeDictionary)
        {
            if(parent != null && parent.IsDeleted())
            {
                throw new StatusException(new Status(StatusCodes.InformationModelStatus.InformationModelObsolete),
                    string.Format("Parent already deleted - New node NodeId[{0}], Parent Node Id [{1}]", node.NodeId, parent.NodeId));
            }

            if (_systemIdDictionary.TryGetValue(node.BrowsePath, out obsoleteNode))
            {
                node = obsoleteNode;
                return node;
            }

            // Both maps are filled together so that RemoveNode can later clear both; a duplicate
            // NodeId with a new path makes Add throw.
            _nodeDictionary.Add(node.NodeId, node);
            _systemIdDictionary.Add(node.BrowsePath, node);
        }

        return node;
    }

    /// <summary>
    /// The indexer throws KeyNotFoundException for an unknown id, before either map is changed.
    /// </summary>
    public INode RemoveNode(NodeId nodeId)
    {
        INode node;

        lock (_nodeDictionary)
        {
            node = _nodeDictionary[nodeId];
            _systemIdDictionary.Remove(node.BrowsePath);
            _nodeDictionary.Remove(nodeId);
        }

        return node;
    }

    public void DeleteNode(NodeId nodeId)
    {
        lock (_nodeDictionary)
        {
            INode node = GetNode(nodeId);
            // Runs inside the same lock so the whole subtree is removed as one step for other
            // threads.
            DeleteContainedUnaddedSubnodes(node);
        }
    }

    private void DeleteContainedUnaddedSubnodes(INode node)
    {
        lock (_nodeDictionary)
        {
            // Children go first; each target must be registered, because DeleteNode calls GetNode,
            // which throws StatusException otherwise.
            foreach (Reference reference in node.GetExistingReferences())
            {
                DeleteNode(reference.Target.NodeId);
            }

            node.SetDeleted();
            node.NotifyDelete();
            RemoveNode(node.NodeId);
        }
    }

    public void MoveNodeToObsolete(NodeId nodeId)
    {
        lock (_nodeDictionary)
        {
            INode node = GetNode(nodeId);
            RemoveNodeAndContainedSubnodesFromSystemInCollection(node);
        }
    }

    private void RemoveNodeAndContainedSubnodesFromSystemInCollection(INode node)
    {
        lock (_nodeDictionary)
        {
            // A locked action is treated as still running: it is queued rather than deleted, and
            // its own children are left untouched.
            if (node.TypeDefinition is ActionType && node.IsLocked())
            {
                if (_obsoleteNodes.ContainsKey(node.NodeId))
                {
                    _logger.Log(new LogEntry($"SubUid Node already in temporary obsolete nodes list: {node.NodeId}",
                        new List<string> { "NodeRegistry", "NodeRemoval" }, System.Diagnostics.TraceEventType.Verbose));
                }
                else
                {
                    _obsoleteNodes.Add(node.NodeId, node);
                }
                return;
            }

            foreach (Reference reference in node.GetExistingReferences())
            {
                MoveNodeToObsolete(reference.Target.NodeId);
            }

            node.SetDeleted();
            node.NotifyDelete();
            RemoveNode(node.NodeId);
        }
    }

    public void RemoveObsoleteNode(NodeId nodeId)
    {
        // When nothing is queued the method returns without a lock or a warning.
        if (_obsoleteNodes.Count == 0)
        {
            return;
        }

        lock (_nodeDictionary)
        {
            if (_obsoleteNodes.TryGetValue(nodeId, out INode node))
            {
                // Performs the full deletion, which also removes the node from both registry maps.
                DeleteContainedUnaddedSubnodes(node);
                _obsoleteNodes.Remove(nodeId);
            }
            else
            {
                _logger.Log(new LogEntry($" Action Node {nodeId} is not in the obsolete nodes list", System.Diagnostics.TraceEventType.Warning));
            }
        }
    }

    public void RemoveFromParents(NodeId nodeId)
    {
        List<INode> nodes;
        INode node;
        lock (_nodeDictionary)
        {
            // The snapshot is taken under the lock, but the parent search afterwards runs outside
            // it.
            nodes = _nodeDictionary.Values.ToList();
            node = _nodeDictionary[nodeId];
        }

        // Single throws unless exactly one registered node references the target, so a node with
        // zero or several parents raises InvalidOperationException.
        nodes.Single(n => n.GetExistingReferences().Any(c => c.Target.NodeId == nodeId)).RemoveReference(node.BrowseName);
    }

    public void DetachFromParents(NodeId nodeId)
    {
        List<INode> nodes;
        INode node;
        lock (_nodeDictionary)
        {
            nodes = _nodeDictionary.Values.ToList();
            node = _nodeDictionary[nodeId];
        }

        // The parent drops its reference of the node's name; the node itself stays registered.
        nodes.Single(n => n.GetExistingReferences().Any(c => c.Target.NodeId == nodeId)).RemoveReferenceByName(node.BrowseName);
    }

    public void SetRunningState(NodeId nodeId, bool running)
    {
        lock (_nodeDictionary)
        {
            try
            {
                // The locked flag set here is what MoveNodeToObsolete checks to decide whether an
                // action node must be deferred.
                GetNode(nodeId).SetLocked(running);

            }
            catch (StatusException exc)
            {
                {
                    // An unknown id is logged as a warning instead of being passed on to the
                    // caller.
                    _logger.Log(new LogEntry(string.Format("Failed to set running state for node {0}: {1}",
                        nodeId, exc.Message), new List<string> { "NodeRegistry", "ActionLifecycle", "Error" }, System.Diagnostics.TraceEventType.Warning));
                }
            }
        }
    }
}
