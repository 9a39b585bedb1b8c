/*
 * Exposes a single fixed child named "UID" under any node that carries configuration reference
 * data. The same reference info, built from that node's manager, configuration reference,
 * workspace and access control node, serves both lookup by exact name and filtered listing. Any
 * other name yields BrowseName_Invalid with null info.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using System.Collections.Generic;

public class DefaultBlockMenuUidReferenceProvider : IReferenceProvider
{
   public Status TryGetReferenceInfo( INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo )
   {
      Status retVal;

      // Ordinal, case-sensitive match; "uid" or null goes to the default branch.
      switch( targetBrowseName )
      {
         case "UID":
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
   /// Yields one entry when the filter accepts it, otherwise an empty list.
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
      // Only the configuration-reference interface is needed, so any node implementing it can be
      // the source; other nodes throw InvalidCastException.
      var casted = (IConfigurationReferenceNode)sourceNode;
      var additionalData = new Dictionary<string, object>()
                           {
                              { "ConfigurationManager", casted.ConfigurationManager },
                              { "ConfigurationReference", casted.ConfigurationReference },
                              { "WorkspaceId", casted.WorkspaceHandle },
                              { "AccessControlNode", casted.AccessControlNode }
                           };


      // The target node class is DefaultBlockMenuUidNode, with the UidType type definition.
      return new ReferenceInfo( new HasComponent(), new NodeInfo( typeof( DefaultBlockMenuUidNode ),
                                                                 "UID",
                                                                 new UidType(),
                                                                 data: additionalData ) );
   }
}
