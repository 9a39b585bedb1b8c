/*
 * Resolves a set node's child reference to a device-description template named by the browse name.
 * The set node's topology element provides the configuration manager and workspace handle. The
 * template is fetched through a Begin/End call pair, and a found template is turned into reference
 * info by the shared configuration utility. A failed lookup becomes a BrowseName_Invalid status
 * that keeps the lookup's own status as its cause.
 */
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.References;

public partial class DdTemplateReferenceProvider : IReferenceProvider
{
   /// <summary>
   /// Pairs the template type definition with the node class and a HasComponent reference, and is
   /// handed unchanged to the utility for every template found.
   /// </summary>
   readonly NodeType _nodeType = new NodeType( typeof( DdTemplateType ), typeof( DdTemplateNode ), typeof( HasComponent ) );


   /// <summary>
   /// Any browse name is treated as a template name and looked up in the configuration manager of
   /// the set's topology element.
   /// </summary>
   public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo referenceInfo)
   {
      Status retVal;

      // Set first so the out parameter is null on the failure path.
      referenceInfo = null;
      // Throws InvalidCastException if the source node is not a set node.
      var casted = (ISetNode)sourceNode;
      var configurationManager = casted.TopologyElementNode.View.ConfigurationManager;

      var specifier = new GetDdTemplateByNameSpecifier(configurationManager.Identifier, 
                                                       casted.TopologyElementNode.WorkspaceHandle,
                                                       targetBrowseName,
                                                       callContext);

      // End is called straight after Begin, so this method waits for the lookup and the empty
      // callback has nothing to do.
      var asyncResult = configurationManager.BeginGetDdTemplateByName(specifier, ar => { }, null);
      var result = configurationManager.EndGetDdTemplateByName(asyncResult);

      if (result.Status.IsSuccessful)
      {
         referenceInfo = ConfigurationReferenceProviderUtility.BuildReferenceInfo(result.Template, 
                                                                                  configurationManager,
                                                                                  casted.TopologyElementNode.View.AccessControlNode,
                                                                                  targetBrowseName,
                                                                                  _nodeType,
                                                                                  casted.TopologyElementNode.WorkspaceHandle);

         retVal = new Status(null, StatusType.Local, true);
      }
      else
      {
         // Passing result.Status as the inner status lets callers see why the name was rejected.
         retVal = new Status(StatusCodes.InformationModelStatus.BrowseName_Invalid,
                             StatusType.Local,
                             result.Status,
                             false);
      }

      return retVal;
   }
}
