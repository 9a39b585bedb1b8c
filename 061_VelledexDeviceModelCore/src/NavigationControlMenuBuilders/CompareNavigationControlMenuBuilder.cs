/*
 * Builds the navigation menu for a compare session by asking the device model's menu provider to
 * build each device menu and collecting the resulting root navigation items. The constructor
 * records every selected node's view, which is read only for the error log. BuildMenuList chooses
 * a source view for each menu kind: the Online, Manual, Compare and Offline menus use the selected
 * node's view, the Current menu uses the current node's view, and any other kind is skipped.
 * Failures are logged and returned as an InternalError status with no root list, rather than
 * thrown.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.DeviceUI.UidRenderer.Common;

namespace Velledex.DeviceModel.Core.NavigationControlMenuBuilders
{
    public class CompareNavigationControlMenuBuilder : NavigationControlMenuBuilder
    {
        /// <summary>
        /// Views of the selected nodes, kept in the order of the list given to the constructor.
        /// </summary>
        private readonly List<IView> selectedViews;
        public CompareNavigationControlMenuBuilder(ILogger logger, IDeviceScreenErrorHandler errorHandler, IDeviceMessenger messenger, List<INodeInformation> selectedNodeInformations, ISaveCancelServices saveCancelServices,
     IDisplayAreaViewModelFactory displayAreaViewModelFactory, IDeviceModelProvider deviceModelProvider, IMainRootNavigationItemViewModelFactory mainRootNavigationItemViewModelFactory,
     INavigationRootMenuSorter navigationRootMenuSorter, IDeviceTypeInfoProvider deviceTypeInfoProvider, INodeInformation currentNodeInformation, ICompareNodeModelHandler compareNodeModelHandler
            ) :
            base(logger, errorHandler, messenger, saveCancelServices, displayAreaViewModelFactory, deviceModelProvider, mainRootNavigationItemViewModelFactory, navigationRootMenuSorter,
                deviceTypeInfoProvider, currentNodeInformation, compareNodeModelHandler, selectedNodeInformations)
        {
            // The selected node list must not be null, since ForEach is called on it; an empty
            // list leaves selectedViews empty.
            selectedViews = new List<IView>();
            selectedNodeInformations.ForEach(a =>
            {
                selectedViews.Add(a.View);
            });
        }
        public override BuildMenuResult BuildMenuList()
        {
            try
            {
                // One menu provider serves every menu, so the SelectedPage read after each
                // BuildMenu call is the value GetTopLevelMenuInfo receives.
                var menuProvider = DeviceModelProvider.GetMenuProvider(Logger);
                var deviceMenus = DeviceModelProvider.GetMenus();
                var list = new List<ITopLevelMenuItem>();
                var rootList = new List<IRootNavigationItemViewModel>();
                foreach (var deviceMenu in deviceMenus)
                {
                    List<ITopLevelMenuItem> topLevelMenuItems;
                    // Online, Manual and Compare menus are built from the selected node's view.
                    if (deviceMenu == DeviceMenu.Online || deviceMenu == DeviceMenu.Manual || deviceMenu == DeviceMenu.Compare)
                    {
                        topLevelMenuItems = menuProvider.BuildMenu(SelectedNodeInformation.View, deviceMenu, DeviceTypeInfoProvider);
                    }
                    else if (deviceMenu == DeviceMenu.Offline)
                    {
                        topLevelMenuItems = menuProvider.BuildMenu(SelectedNodeInformation.View, deviceMenu, DeviceTypeInfoProvider);
                    }
                    else if (deviceMenu == DeviceMenu.Current)
                    {
                        var node = CurrentNodeInformation?.View;

                        // Without a current node's view, the Current menu is left out and a log
                        // entry is written, while the other menus are still built.
                        if(node == null)
                        {
                            var logEntry = new LogEntry("Unable to retrieve IView from Online/Current node.");
                            Logger.Log(logEntry);
                            continue;
                        }

                        topLevelMenuItems = menuProvider.BuildMenu(CurrentNodeInformation.View, deviceMenu, DeviceTypeInfoProvider);
                    }
                    else
                    {
                        // Menu kinds not handled above add nothing to either list.
                        continue;
                    }
                    list.AddRange(topLevelMenuItems);
                    // Only this pass's items are passed, so root items for each menu are
                    // gathered once even when several menus are built.
                    var rootItems = GetTopLevelMenuInfo(topLevelMenuItems, menuProvider.SelectedPage);
                    rootList.AddRange(rootItems);
                }
                // Success is returned even if every menu was skipped, in which case the root list
                // is empty.
                return new BuildMenuResult(new Status(null, StatusType.Success, true), rootList);
            }
            catch (Exception e)
            {
                // The browse paths of the first and last selected views identify the selection;
                // with no selected views, both are null.
                var logEntry = new LogEntry("An exception occured while processing BuildMenuListAsync.",
                    new List<string>(new[] { "SingleNodeNavigationControlMenuBuilder", selectedViews.FirstOrDefault()?.BrowsePath, selectedViews.LastOrDefault()?.BrowsePath }),
                    TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                Logger.Log(logEntry);

                return new BuildMenuResult(new Status(null, StatusType.InternalError, false), null);
            }
        }
    }
}
