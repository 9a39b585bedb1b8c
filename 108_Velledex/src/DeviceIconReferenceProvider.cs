/*
 * Exposes one reference named "DeviceIcon" on a topology element node, pointing at an image node
 * built from the icon that ConfigurationSynchronousWrapper.GetDeviceIcon returns for the node's
 * view's configuration manager. TryGetReferenceInfo resolves that name on request, and
 * GetAllReferenceInfos lists the same reference through the browse filter. Both build it with the
 * same ImageType/ImageNode/HasComponentPrivate node type and an undefined menu style. Neither
 * method stores the icon, so every call fetches it again.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Implementation;
using System.Collections.Concurrent;
using System.Collections.Generic;

/// <summary>
/// Offers only the "DeviceIcon" reference, built from the icon the configuration returns for the
/// node's configuration manager.
/// </summary>
public class DeviceIconReferenceProvider : IReferenceProvider
{
   #region Public Methods

   public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
   {
      Status status;

      // The cast throws InvalidCastException when the source node is not an ITopologyElementNode,
      // so this provider only works on such nodes.
      ITopologyElementNode topologyNode = (ITopologyElementNode)sourceNode;
      // Cleared before the switch so every failure path leaves the out parameter null.
      validRefInfo = null;

      // look for Icon
      switch (targetBrowseName)
      {
         case "DeviceIcon":
         {
            GetDeviceIconResult iconResult = ConfigurationSynchronousWrapper.GetDeviceIcon(callContext, topologyNode.View.ConfigurationManager);

            if (iconResult.Status.IsSuccessful)
            {
               ImsMenuStyle defaultStyle = ImsMenuStyle.NotDefined;
               validRefInfo = ConfigurationReferenceProviderUtility.BuildImageLinkReferenceInfo(iconResult.Icon, topologyNode.View.ConfigurationManager, topologyNode.View.AccessControlNode, "DeviceIcon",
                  new NodeType(typeof(ImageType), typeof(ImageNode), typeof(HasComponentPrivate)), topologyNode.WorkspaceHandle, defaultStyle);

               status = new Status(null, default(StatusType), true);
            }
            else
            {
               // The icon lookup's own failure status is passed back unchanged, so callers see the
               // configuration error instead of BrowseNameInvalid.
               status = iconResult.Status;
            }

            break;
         }
         default:
         {
            // Any name other than the exact, case-sensitive "DeviceIcon" is rejected without
            // querying the configuration.
            status = new Status(StatusCodes.InformationModelStatus.BrowseNameInvalid, default(StatusType), false);
            break;
         }
      }

      return status;
   }

   public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
   {
      List<ReferenceInfo> refInfos = new List<ReferenceInfo>();
      // Same cast as in TryGetReferenceInfo; it throws on nodes that are not topology elements.
      ITopologyElementNode topologyNode = (ITopologyElementNode)sourceNode;
      GetDeviceIconResult iconResult = ConfigurationSynchronousWrapper.GetDeviceIcon(callContext, topologyNode.View.ConfigurationManager);
      if (iconResult.Status.IsSuccessful)
      {
         ReferenceInfo refInfo = ConfigurationReferenceProviderUtility.BuildImageLinkReferenceInfo(iconResult.Icon, topologyNode.View.ConfigurationManager, topologyNode.View.AccessControlNode, "DeviceIcon",
       new NodeType(typeof(ImageType), typeof(ImageNode), typeof(HasComponentPrivate)), topologyNode.WorkspaceHandle, ImsMenuStyle.NotDefined);

         // A fetched icon is still returned only if the browse filter accepts it, so the list
         // holds zero or one entry.
         if (filter.Validate(refInfo))
         {
            refInfos.Add(refInfo);
         }
      }
      else if (iconResult.Status.StatusData is StatusCodes.CommonStatus)
      {
         // A failed lookup whose status is not a CommonStatus, or is CommonStatus.NotFound (the
         // device defines no icon), yields an empty list; any other CommonStatus is thrown as a StatusException.
         if ((StatusCodes.CommonStatus)iconResult.Status.StatusData != StatusCodes.CommonStatus.NotFound)
         {
            throw new StatusException(iconResult.Status);
         }
      }

      return refInfos;
   }
   #endregion

}
