using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;

/// <summary>
/// Internal Address Space implementation
/// </summary>
public class AddressSpace : IAddressSpace
{

   #region Fields

   private readonly INodeRegistry nodeRegistry;

   private readonly ILogger logger;

   #endregion Fields

   /// <summary>
   /// Build the addres space using the specified builder.
   /// </summary>
   /// <param name="nodeBuilder">The node builder.</param>
   /// <param name="logger">The logger.</param>
   /// <param name="nodeRegistry">The registry the nodes are looked up in.</param>
   public AddressSpace(INodeBuilder nodeBuilder, INodeRegistry nodeRegistry, ILogger logger)
   {
      this.nodeRegistry = nodeRegistry;

      RootNode = nodeBuilder.CreateNode(new NodeInfo(typeof(RootNode), "Root", new BaseObjectType()), null);

      this.logger = logger;
   }

   /// <summary>
   /// Gets the root.
   /// </summary>
   /// <value>
   /// The root.
   /// </value>
   public INode RootNode { get; private set; }

   /// <summary>
   /// Gets the node.
   /// </summary>
   /// <param name="nodeRelativePath">The node relative path.</param>
   /// <param name="callContext">The call context.</param>
   /// <returns>{INode} node retrieved based on path</returns>
   public INode GetNode(NodeRelativePath nodeRelativePath, CallContext callContext)
   {
      try
      {
         // The walk starts at the path's anchor node, and each segment then moves one reference
         // further.
         INode root = this.nodeRegistry.GetNode(nodeRelativePath.NodeId);
         string validationPath = nodeRelativePath.RelativePath;
         // A path of exactly "/" means the anchor node itself, so no references are followed.
         if (nodeRelativePath.RelativePath != "/")
         {
            // Leading and trailing slashes are trimmed before splitting, so "/A/B/" and "A/B" both
            // give the segments A and B.
            var splitPath = validationPath.Trim('/').Split('/');

            for (int i = 0; i < splitPath.Length; i++)
            {
               string browseName = splitPath[i];
               // Each segment is matched as a browse name on the current node only, so the path
               // descends one level per segment.
               var reference = root.GetReference(browseName, callContext);
               root = this.nodeRegistry.GetNode(reference.Target.NodeId);
            }
         }

         return root;
      }
      catch (StatusException ex)
      {
         // A status failure from the lookup or the walk becomes NodeNotFound, with the original
         // status kept as the inner status. It is not logged here.
         throw new StatusException(new Status(StatusCodes.InformationModelStatus.NodeNotFound, StatusType.Bad, ex.Status, false), "Fail to read node", ex);
      }
      catch (Exception ex)
      {
         Status status = new Status(StatusCodes.InformationModelStatus.NodeNotFound, StatusType.Bad, false);
         string errorMessage = $"AddressSpace.GetNode failed for NodeId: {nodeRelativePath.NodeId}, Path: {nodeRelativePath.RelativePath}";
         LogEntry logEntry = new LogEntry(errorMessage, new List<string>() {"General", "Information Model"}, null, TraceEventType.Error);
         logEntry.ExtendedProperties.Add("Exception", ex);
         this.logger.Log(logEntry);

         throw new StatusException(status, errorMessage, ex);
      }
   }

   /// <summary>
   /// Gets the node.
   /// </summary>
   /// <param name="nodeId">The node.</param>
   /// <returns>node retrieved based on nodeId</returns>
   public INode GetNode(NodeId nodeId)
   {
      try
      {
         // Only a StatusException is rewrapped, keeping the same status. Other exceptions pass
         // through unchanged.
         return this.nodeRegistry.GetNode(nodeId);
      }
      catch (StatusException ex)
      {
         throw new StatusException(ex.Status, "Fail to read node", ex); 
      }
   }

   /// <summary>
   /// Gets the node.
   /// </summary>
   /// <param name="systemId">The system id of the node.</param>
   /// <returns>The node associated with the systemId</returns>
   public INode GetNode(SystemId systemId)
   {
      try
      {
         // Only a StatusException is rewrapped, keeping the same status. Other exceptions pass
         // through unchanged.
         return this.nodeRegistry.GetNodeBySystemId(systemId);
      }
      catch (StatusException ex)
      {
         throw new StatusException(ex.Status, "Fail to read node", ex);
      }
   }
}
