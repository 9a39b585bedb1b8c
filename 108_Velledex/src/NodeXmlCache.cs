using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.DotNet;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;

/// <summary>
/// This class maintains a cache of retrieved nodes along with their parent-child information.
/// This is needed because the dependency calculation happens on the fly, and we don't always know
/// what the parent is going to be when we retrieve. This approach provides a mechanism
/// to cache the retrieved information, and then "connect the dots" when we later discover the
/// parent information required.
/// </summary>
public class NodeXmlCache : IUiElementBuilder
{
   private readonly INodeRegistry informationModel;
   /// <summary>
   /// Keyed by node id. Each entry keeps the node's object XML as its name, plus its parent id and
   /// the ids of the nodes its XML links to.
   /// </summary>
   private readonly IDictionary<NodeId, NodeIdentity> cache = new Dictionary<NodeId, NodeIdentity>();

   public NodeXmlCache(INodeRegistry informationModel)
   {
      this.informationModel = informationModel;
   }

   /// <summary>
   /// Adds node info to the cache
   /// </summary>
   /// <param name="node">The node, should not be null</param>
   /// <param name="nodeObjectElement">The xml representing the node's object element.</param>
   /// <param name="context">The call context that was used to retrieve this node.</param>
   public void BuildUiElement(INode node, XElement nodeObjectElement, CallContext context)
   {
      if (node.IsDeleted())
      {
         throw new StatusException(new Status(StatusCodes.InformationModelStatus.NodeAlreadyDeletedError, StatusType.Error, false), 
                                   $"Node already deleted: {node.NodeId}");
      }

      var nodeId = node.NodeId;
      // Children are computed before the lock is taken, so the XML walk happens outside it.
      List<NodeId> children = GetContainingNodeIds(nodeObjectElement).ToList();
      NodeId parent;

      lock (cache)
      {
         // A node that is already cached keeps its parent link, and only its child ids and XML are
         // replaced.
         if (cache.ContainsKey(nodeId))
         {
            // If this node is being updated, simply update the associated info
            NodeIdentity info = cache[nodeId];

            // The old child ids that are no longer linked are moved to the registry's obsolete nodes.
            AddNodeStateRequests(info.GetChildIds(), children, context);
            info.SetChildIds(children);

            info.SetName(nodeObjectElement.ToString());
         }
         else
         {
            // If we already have this node as a child, that entry is its parent.
            KeyValuePair<NodeId, NodeIdentity> tempParent = cache.FirstOrDefault(x => x.Value.GetChildIds().Contains(nodeId));
            // When no cached entry lists this node as a child, Value is null and the node starts
            // without a parent. The first entry listing it is taken when several do.
            NodeIdentity tempinfo = tempParent.Value;

            // Add a new entry and connect to already retrieved parent if there is one.
            parent = tempinfo != null ? tempinfo.GetId() : null;

            NodeIdentity newInfo = new NodeIdentity();

            newInfo.SetId(nodeId);
            newInfo.SetParentId(parent);
            newInfo.SetChildIds(children);
            newInfo.SetName(nodeObjectElement.ToString());

            cache.Add(nodeId, newInfo);

            // Entries already cached as children of this node are connected to it now.
            foreach (NodeId childId in children)
            {
               if (cache.ContainsKey(childId) && cache[childId].GetParentId() == null)
               {
                  cache[childId].SetParentId(nodeId);
               }
            }
         }

         // Subscribe to "deleted" events on this node, so we can remove it from the cache if/when it is
         // deleted.
         node.NodeDeleted += NodeStateChanged;
      }

   }

   /// <summary>
   /// Returns the parent object xml of the specified node.
   /// </summary>
   /// <param name="node">The node, should not be null</param>
   /// <returns>The parent object xml</returns>
   public XElement GetUiElement(INode node)
   {
      if (node.IsDeleted())
      {
         throw new StatusException(new Status(StatusCodes.InformationModelStatus.NodeAlreadyDeletedError, StatusType.Error, false), 
                                   $"Node already deleted: {node.NodeId}");
      }

      return GetContainingNodeXml(node.NodeId);
   }

   /// <summary>
   /// Returns the parent object xml for the specified unique identifier data.
   /// This will return the object xml referenced by the parent when the parent references this node.
   /// The parent may have additional children, so this simply returns the parents xml as seen by these children.
   /// If the parent has a parent of its own, the parent xml is merged into the xml of that containing node.
   /// </summary>
   /// <param name="uidNodeId">The identifier of the unique identifier data of the child that we desire to get the
   /// parent of. Should not be null</param>
   /// <exception cref="ArgumentException">No parent was found for <paramref name="uidNodeId"/>.</exception>
   /// <returns>The parent object xml</returns>
   private XElement GetContainingNodeXml(NodeId uidNodeId)
   {
      XElement result;
      NodeId parentId;
      NodeId tempParentId;

      lock (cache)
      {
         // The first cached entry listing this id as a child is taken as its container, even when
         // several list it.
         parentId = cache.FirstOrDefault(x => x.Value.GetChildIds().Contains(uidNodeId)).Key;

         if (null == parentId)
         {
            throw new ArgumentException($"Failed to get parent xml for node id {uidNodeId}", nameof(uidNodeId));
         }

         // The XML is reparsed from the stored string, so callers get a fresh tree, and the merge
         // below never changes the cached text.
         result = XElement.Parse(cache[parentId].GetName());
         tempParentId = cache[parentId].GetParentId();
      }

      // Recursion happens outside the lock, because the lock is released before the recursive
      // call. Each level climbs one parent link until it reaches an entry with no parent.
      if (tempParentId != null)
      {
         var containerXml = new XElement(GetContainingNodeXml(parentId));

         // Now "merge" the parent xml into the xml of its container
         var children = containerXml.DescendantsAndSelf().Where(x => x.Attribute("NodeId") != null && x.Attribute("NodeId").Value == parentId.ToString()).ToList();

         for (var i = 0; i < children.Count; i++)
         {
            children[i].ReplaceWith(result);
         }

         result = containerXml;
      }

      return result;
   }
   
   /// <summary>
   /// Gets all containing {@link NodeId}s within the given Object Xml
   /// </summary>
   /// <param name="nodeObjectElement">The XElement, should not be null</param>
   /// <returns>An enumerable of containing node ids.</returns>
   private IEnumerable<NodeId> GetContainingNodeIds(XElement nodeObjectElement)
   {
      var result = new List<NodeId>();
      // Parameter elements are skipped, so a NodeId on a Parameter never counts as a contained
      // child. Duplicate ids are kept as they are.
      IEnumerable<XElement> containingNodeXLinks = nodeObjectElement.Descendants().Where( x => x.Attribute("NodeId") != null && x.Name.LocalName != "Parameter").ToList();

      foreach (var node in containingNodeXLinks)
      {
         result.Add(new NodeId(node.Attribute("NodeId").Value));
      }

      return result;
   }

   /// <summary>
   /// Remove a node from the cache
   /// </summary>
   /// <param name="sender">Should not be null</param>
   /// <param name="args">Should not be null. Indicates the node being removed.</param>
   private void NodeStateChanged(object sender, ValueEventArgs<INode> args)
   {
      INode node = args.GetValue();

      lock (cache)
      {
         // The handler is detached and the entry removed under the same lock as the lookups.
         // Removing an id that is absent does nothing.
         node.NodeDeleted -= NodeStateChanged;
         cache.Remove(node.NodeId);
      }
   }

   /// <summary>
   /// Moves the nodes no longer linked to the node registry's obsolete nodes (as ProviderNodeBuilder.ReleaseNode does)
   /// </summary>
   /// <param name="nodeIds">Should not be null</param>
   /// <param name="parentIds">Should not be null</param>
   /// <param name="context">Should not be null</param>
   private void AddNodeStateRequests(IEnumerable<NodeId> nodeIds, IEnumerable<NodeId> parentIds, CallContext context)
   {
      // The list is materialised once, so the repeated Contains checks don't enumerate a lazy
      // sequence again.
      IList<NodeId> parents = parentIds as IList<NodeId> ?? parentIds.ToList();

      foreach (NodeId nodeId in nodeIds)
      {
         if (!parents.Contains(nodeId))
         {
            informationModel.MoveNodeToObsolete(nodeId);
         }
      }
   }
}
