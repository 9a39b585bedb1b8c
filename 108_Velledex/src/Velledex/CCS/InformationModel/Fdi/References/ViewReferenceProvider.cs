/*
 * Base for providers that expose one view child, named at construction, under an access-control
 * node. Whenever the reference is resolved or listed, the subclass creates the view from the
 * node's system id. The unsolicited UI device action manager then returns the configuration
 * manager for that view and browse name. That manager and the access control node go into the
 * child's data, and T sets the child node class.
 */
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Implementation.Actions;
using System.Collections.Generic;

namespace Velledex.CCS.InformationModel.Fdi.References
{
   public abstract class ViewReferenceProvider<T> : IReferenceProvider where T : BaseNode
   {
      /// <summary>
      /// The only name this provider answers to, also used as the child's browse name and when
      /// asking for the configuration manager.
      /// </summary>
      private readonly string m_BrowseName;
      /// <summary>
      /// Source of the configuration manager that goes into each built reference.
      /// </summary>
      private readonly IUnsolicitedUiDeviceActionManager m_UnsolicitedUiDeviceActionManager;


      #region Constructor

      protected ViewReferenceProvider( string browseName, IUnsolicitedUiDeviceActionManager unsolicitedUiDeviceActionManager )
      {
         m_BrowseName = browseName;
         m_UnsolicitedUiDeviceActionManager = unsolicitedUiDeviceActionManager;
      }

      #endregion


      #region IReferenceProvider Implementation

      public Status TryGetReferenceInfo( INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo )
      {
         Status retVal;
         validRefInfo = null;

         switch( targetBrowseName )
         {
            // Compared with string equality, so the match is ordinal and case-sensitive.
            case var s when s == m_BrowseName:
               {
                  // Throws InvalidCastException if the source node does not implement
                  // IAccessControlNode.
                  var casted = (IAccessControlNode)sourceNode;
                  var view = CreateView( casted.SystemId );

                  validRefInfo = BuildViewReferenceInfo( (IAccessControlNode)sourceNode, view, callContext );
                  retVal = new Status( null, StatusType.Local, true );
                  break;
               }
            default:
               retVal = new Status( StatusCodes.InformationModelStatus.BrowseName_Invalid, StatusType.Local, false );
               break;
         }

         return retVal;
      }


      /// <summary>
      /// Builds a new view and reference on every call and returns at most one entry, kept only if
      /// the filter validates it.
      /// </summary>
      public IEnumerable<ReferenceInfo> GetAllReferenceInfos( INode sourceNode, CallContext callContext, IFilter filter )
      {
         var retVal = new List<ReferenceInfo>();

         var casted = (IAccessControlNode)sourceNode;
         var view = CreateView( casted.SystemId );

         var refInfo = BuildViewReferenceInfo( (IAccessControlNode)sourceNode, view, callContext );
         if( filter.Validate( refInfo ) )
         {
            retVal.Add( refInfo );
         }

         return retVal;
      }

      #endregion


      /// <summary>
      /// Called on each successful name lookup and each listing, with the source node's system id.
      /// </summary>
      protected abstract IView CreateView( SystemId systemId );


      protected ReferenceInfo BuildViewReferenceInfo( IAccessControlNode accessControlNode,
                                                      IView view,
                                                      CallContext callContext )
      {
         // The manager is chosen per view and browse name, so subclasses sharing an action manager
         // can get different managers.
         var configurationManager = m_UnsolicitedUiDeviceActionManager.GetConfigurationManager( view, m_BrowseName, callContext );

         var additionalData = new Dictionary<string, object>()
                                {
                                   { "ConfigurationManager", configurationManager },
                                   { "AccessControlNode", accessControlNode }
                                };
         // The view type definition is fixed here; the subclass only picks the node class through
         // T.
         return new ReferenceInfo( new HasComponent(), new NodeInfo( typeof( T ),
                                                                    m_BrowseName,
                                                                    new ViewType(),
                                                                    data: additionalData ) );
      }
   }
}
