/*
 * Turns the top-level menus of a topology element node into HasComponent references to
 * TopLevelFunctionalGroupNode. It reads the menus synchronously through
 * ConfigurationSynchronousWrapper. TryGetReferenceInfo fetches one menu by name and confirms the
 * name matches, and GetAllReferenceInfos lists every menu and keeps those the filter accepts.
 * Failures are handled differently: the single lookup returns the bad status to the caller, while
 * the listing throws StatusException.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Framework.Common;

public class TopLevelMenuReferenceProvider : IReferenceProvider
{
    /// <summary>
    /// Only Menu is mapped, so both methods' lookups by typeof(Menu) always find this entry.
    /// </summary>
    private readonly IDictionary<Type, NodeType> _TopLevelMenuMapping = new Dictionary<Type, NodeType>()
    {
        { typeof(Menu), new NodeType(typeof(TopLevelFunctionalGroupType), typeof(TopLevelFunctionalGroupNode), typeof(HasComponent)) }
    };
    
    public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
    {
        validRefInfo = null;
        var topologyElementNode = (ITopologyElementNode)sourceNode;
        var getTopLevelMenuByNameResult = ConfigurationSynchronousWrapper.GetTopLevelMenuByName(topologyElementNode, targetBrowseName, callContext);

        // When this status is not successful, it is passed back to the caller unchanged and
        // validRefInfo stays null.
        Status status = getTopLevelMenuByNameResult.Status;
        if (!status.IsSuccessful)
        {
            return status;
        }

        // The wrapper's result is checked again by exact name, and a menu whose Name differs is
        // reported as not found. The DdItem cast throws if the item is not a Menu.
        if (((Menu)getTopLevelMenuByNameResult.Menu.DdItem).Name != targetBrowseName)
        {
            return new Status(StatusCodes.InformationModelStatus.BadReferenceNotFound);
        }

        var menuReference = getTopLevelMenuByNameResult.Menu;
        var menu = (Menu)menuReference.DdItem;
        var menuNodeType = _TopLevelMenuMapping[typeof(Menu)];
        validRefInfo = ConfigurationReferenceProviderUtility.BuildReferenceInfo(menuReference, topologyElementNode.View.ConfigurationManager, topologyElementNode.View.AccessControlNode ,menu.Name, menuNodeType, topologyElementNode.WorkspaceHandle);
        // The wrapper's successful status is returned rather than a newly built one.
        return status;
    }

    public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
    {
        var topologyElementNode = (ITopologyElementNode)sourceNode;
        var refInfos = new List<ReferenceInfo>();
        var getTopLevelMenusResult = ConfigurationSynchronousWrapper.GetTopLevelMenus(topologyElementNode, callContext);
        if (!getTopLevelMenusResult.Status.IsSuccessful)
        {
            // The listing throws instead of returning an empty list, so callers cannot mistake a
            // failure for a node that has no menus.
            throw new StatusException(getTopLevelMenusResult.Status, $"Bad status attempting to GetTopLevelMenus: for Node {sourceNode.BrowseName}, with status {getTopLevelMenusResult.Status}");
        }

        foreach (var menuReference in getTopLevelMenusResult.Menus)
        {
            var menu = (Menu)menuReference.DdItem;
            var menuNodeType = _TopLevelMenuMapping[typeof(Menu)];
            var refInfo = ConfigurationReferenceProviderUtility.BuildReferenceInfo(menuReference, topologyElementNode.View.ConfigurationManager, topologyElementNode.View.AccessControlNode, menu.Name, menuNodeType, topologyElementNode.WorkspaceHandle);
            // The filter is applied after each reference info is built, so a rejected menu still
            // costs a build.
            if (filter.Validate(refInfo))
            {
                refInfos.Add(refInfo);
            }
        }

        return refInfos;
    }
}
