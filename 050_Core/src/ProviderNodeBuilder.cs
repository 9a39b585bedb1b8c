/*
 * Builds tree nodes and wires them up before handing them to a node registry, which also carries
 * out the delete, release and detach operations. CreateNode derives the browse path from the
 * parent, fills a NodeData, and asks the node factory for the node. It then attaches reference and
 * attribute providers. Their types are gathered by walking the node type's class chain up to
 * BaseNode and querying two type caches for each class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Interfaces;

public class ProviderNodeBuilder : INodeBuilder
{
    private readonly IRootNodeIdProvider _rootNodeIdProvider;
    private readonly INodeFactory _nodeFactory;
    private readonly IReferenceProviderFactory _referenceProviderFactory;
    private readonly INodeRegistry _nodeCache;
    private readonly ITypeLookup _referenceProviderTypesCache;
    private readonly IAttributeProviderFactory _attributeProviderFactory;
    private readonly ITypeMapper _attributeProviderTypesCache;

    public ProviderNodeBuilder(IRootNodeIdProvider rootNodeIdProvider,
        INodeFactory nodeFactory,
        IReferenceProviderFactory referenceProviderFactory,
        INodeRegistry nodeCache,
        ITypeLookup referenceProviderTypesCache,
        ITypeMapper attributeProviderTypesCache, 
        IAttributeProviderFactory attributeProviderFactory)
    {
        _rootNodeIdProvider = rootNodeIdProvider;
        _nodeFactory = nodeFactory;
        _referenceProviderFactory = referenceProviderFactory;
        _nodeCache = nodeCache;
        _referenceProviderTypesCache = referenceProviderTypesCache;
        _attributeProviderFactory = attributeProviderFactory;
        _attributeProviderTypesCache = attributeProviderTypesCache;
    }

    /// <inheritdoc />
    public INode CreateNode(NodeInfo nodeInfo, INode parentNode)
    {
        // A null parent yields a path of "/" plus the browse name; otherwise the name is appended
        // to the parent's path, so parent "/Plant" and name "Pump" give "/Plant/Pump".
        var browsePath = string.Empty;

        if (parentNode != null)
        {
            browsePath = parentNode.BrowsePath;
        }

        browsePath = browsePath + "/" + nodeInfo.BrowseName;

        var nodeData = new NodeData();
        nodeData.NodeId = _rootNodeIdProvider.GetRootNodeId();
        nodeData.BrowseName = nodeInfo.BrowseName;
        nodeData.BrowsePath = browsePath;
        nodeData.Data = nodeInfo.Data;
        nodeData.TypeDefinition = nodeInfo.TypeDefinition;

        var newNode = _nodeFactory.CreateNode(nodeInfo.NodeType, nodeData);
        // Providers are attached to the node before it is registered, so the registry only ever
        // receives a node that already has its reference and attribute services populated.
        var referenceProviderTypes = GetReferenceProviderTypes(nodeInfo.NodeType);
        var referenceProviders = _referenceProviderFactory.CreateReferenceProviders(referenceProviderTypes);
        newNode.ReferenceService().AddReferenceProvider(referenceProviders);

        var attributeProviderTypes = GetAttributeProviderTypes(nodeInfo.NodeType);
        var attributeProviders = _attributeProviderFactory.CreateAttributeProviders(attributeProviderTypes);
        newNode.AttributeService().AddAttributeProviders(attributeProviders);

        // The node returned is whatever the registry hands back, not necessarily newNode itself.
        return _nodeCache.RegisterNode(newNode, parentNode);
    }

    /// <inheritdoc />
    public void DeleteNode(NodeId nodeId)
    {
        _nodeCache.DeleteNode(nodeId);
    }

    public void ReleaseNode(NodeId nodeId)
    {
        _nodeCache.MoveNodeToObsolete(nodeId);
    }

    /// <inheritdoc />
    public void RemoveReference(NodeId nodeId)
    {
        _nodeCache.RemoveFromParents(nodeId);
    }

    public void DetachNode(NodeId nodeId)
    {
        _nodeCache.DetachFromParents(nodeId);
    }

    /// <summary>
    /// Merges the types registered for every class in the hierarchy, most derived class first,
    /// keeping the first occurrence of each type.
    /// </summary>
    private IEnumerable<Type> GetReferenceProviderTypes(Type nodeType)
    {
        var hierarchyList = GetHierarchyList(nodeType);
        var types = new List<Type>();

        foreach (var type in hierarchyList)
        {
            types.AddRange(_referenceProviderTypesCache.GetRegisteredTypes(type));
            // Distinct preserves first-seen order, so types found for a derived class stay ahead
            // of those inherited from its bases.
            types = types.Distinct().ToList();
        }

        return types;
    }

    /// <summary>
    /// Same merge as GetReferenceProviderTypes, but the types come from the attribute type mapper.
    /// </summary>
    private IEnumerable<Type> GetAttributeProviderTypes(Type nodeType)
    {
        var hierarchyList = GetHierarchyList(nodeType);
        var types = new List<Type>();

        foreach (var type in hierarchyList)
        {
            types.AddRange(_attributeProviderTypesCache.GetMappedTypes(type));
            types = types.Distinct().ToList();
        }

        return types;
    }

    /// <summary>
    /// For C deriving from B deriving from BaseNode the result is [C, B, BaseNode]; a type outside
    /// that chain is walked up to object.
    /// </summary>
    private IEnumerable<Type> GetHierarchyList(Type type)
    {
        Type baseType = typeof(BaseNode);
        Type currentType = type;
        var hierarchyList = new List<Type>();
        while (true)
        {
            // A null starting type gives an empty list, and the loop also ends here when the chain
            // runs past object.
            if (currentType == null)
            {
                break;
            }

            hierarchyList.Add(currentType);

            if (currentType == baseType)
            {
                break;
            }

            currentType = currentType.BaseType;
        }

        return hierarchyList;
    }
}
