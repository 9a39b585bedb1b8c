/*
 * Exposes a single fixed child named "DefaultBlockMenu" under a block node. Both lookup paths
 * build the same reference info from the block node's manager, configuration reference, workspace
 * and access control node. The lookup by name matches only that exact name. Listing returns that
 * one entry or none, depending on the filter.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using System.Collections.Generic;

public class DefaultBlockMenuReferenceProvider : IReferenceProvider
{
   public Status TryGetReferenceInfo( INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo )
   {
      Status retVal;

      // A string switch compares ordinally and case-sensitively, so "defaultblockmenu" or null
      // falls to the default branch.
      switch( targetBrowseName )
      {
         case "DefaultBlockMenu":
            validRefInfo = BuildReferenceInfo( sourceNode );
            retVal = new Status( null, StatusType.Local, true );
            break;

         default:
            validRefInfo = null;
            retVal = new Status( StatusCodes.InformationModelStatus.BrowseName_Invalid, StatusType.Local, false );
            break;
      }

      return retVal;
   }


   /// <summary>
   /// Returns a list of zero or one element; filter is dereferenced and must not be null.
   /// </summary>
   public IEnumerable<ReferenceInfo> GetAllReferenceInfos( INode sourceNode, CallContext callContext, IFilter filter )
   {
      var retVal = new List<ReferenceInfo>();

      var refInfo = BuildReferenceInfo( sourceNode );
      if( filter.Validate( refInfo ) )
      {
         retVal.Add( refInfo );
      }

      return retVal;
   }


   private ReferenceInfo BuildReferenceInfo( INode sourceNode )
   {
      // Throws InvalidCastException if the node is not a block node.
      var casted = (IBlockNode)sourceNode;
      // The manager and access node come from the block node. Consumers read these
      // entries by key string.
      var additionalData = new Dictionary<string, object>()
                           {
                              { "ConfigurationManager", casted.ConfigurationManager },
                              { "ConfigurationReference", casted.ConfigurationReference },
                              { "WorkspaceId", casted.WorkspaceHandle },
                              { "AccessControlNode", casted.AccessControlNode }
                           };

      // The node is typed as a top-level functional group.
      return new ReferenceInfo( new HasComponent(), new NodeInfo( typeof( DefaultBlockMenuNode ),
                                                                 "DefaultBlockMenu",
                                                                 new TopLevelFunctionalGroupType(),
                                                                 data: additionalData) );
   }
}
