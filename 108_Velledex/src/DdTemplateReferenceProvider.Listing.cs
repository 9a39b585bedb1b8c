/*
 * Enumerates a set node's DD templates as reference infos by reading the template set from the
 * configuration manager of the node's topology element.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Framework.Common;

/// <summary>
/// The listing of all DD templates of a set.
/// </summary>
public partial class DdTemplateReferenceProvider
{
   /// <summary>
   /// Lists every template of the set's topology element, each named by its template name. A failed
   /// read of the template set throws a StatusException with the configuration's status.
   /// </summary>
   public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
   {
      // The source must be an ISetNode; any other node throws InvalidCastException here.
      var casted = (ISetNode)sourceNode;
      var configurationManager = casted.TopologyElementNode.View.ConfigurationManager;

      var specifier = new GetDdTemplateSetSpecifier(casted.TopologyElementNode.Identifier, callContext);
      // Begin and End run back to back with an empty callback, so the call blocks until the
      // template set has been read.
      var asyncResult = configurationManager.BeginGetDdTemplateSet(specifier, ar => { }, null);
      var result = configurationManager.EndGetDdTemplateSet(asyncResult);

      if (!result.Status.IsSuccessful)
      {
         throw new StatusException(result.Status, $"Bad status attempting to BeginGetDdTemplateSet for Node {sourceNode.BrowseName}, with status {result.Status}");
      }

      var retVal = new List<ReferenceInfo>();
      // Each template becomes a reference info of this class's _nodeType in the topology element's
      // workspace, named by its DD item's Name; a DD item that is not an IdedItem makes the cast
      // throw.
      foreach (var template in result.Templates)
      {
         var refInfo = ConfigurationReferenceProviderUtility.BuildReferenceInfo(template,
                                                                                configurationManager,
                                                                                casted.TopologyElementNode.View.AccessControlNode,
                                                                                ((IdedItem)template.DdItem).Name,
                                                                                _nodeType,
                                                                                casted.TopologyElementNode.WorkspaceHandle);
         // Templates the filter rejects are left out, and an empty set gives an empty list.
         if (filter.Validate(refInfo))
         {
            retVal.Add(refInfo);
         }
      }

      return retVal;
   }
}
