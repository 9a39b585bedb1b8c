namespace Velledex.DeviceModel.Core.NavigationControlMenuBuilders
{
    using System;
    using System.Linq;
    using System.Diagnostics;
    using System.Collections.Generic;
    using Velledex.CCS.Async;
    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.DeviceScreens.Common.Interfaces;
    using Velledex.DeviceScreens.Interfaces;
    using Velledex.Utilities.Common;

    /// <summary>
    ///     This class builds the Control Navigation Menu when there is only one device.
    /// </summary>
    /// <seealso cref="NavigationControlMenuBuilder" />
    /// <seealso cref="BuildMenuList()" />
    public class SingleNodeNavigationControlMenuBuilder : NavigationControlMenuBuilder
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="SingleNodeNavigationControlMenuBuilder" /> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="errorHandler">The error handler.</param>
        /// <param name="messenger">The messenger.</param>
        /// <param name="selectedNodeInformations">The selected node information.</param>
        /// <param name="saveCancelServices">The save cancel services.</param>
        /// <param name="displayAreaViewModelFactory">A factory that can create display area ViewModels.</param>
        /// <param name="deviceModelProvider">The device model provider.</param>
        /// <param name="mainRootNavigationItemViewModelFactory">
        ///     The main root navigation item view model <see cref="IMainRootNavigationItemViewModelFactory"/>.
        /// </param>
        /// <param name="navigationRootMenuSorter">
        ///     The navigation root menu sorter <see cref="INavigationRootMenuSorter"/>.
        /// </param>
        /// <param name="deviceTypeInfoProvider">
        ///     The device type information provider <see cref="IDeviceTypeInfoProvider"/>.
        /// </param>
        /// <param name="currentNodeInformation">The current node information.</param>
        /// <param name="editableNodeModelHandler">The editable node model handler <see cref="IEditableNodeModelHandler"/>.</param>
        public SingleNodeNavigationControlMenuBuilder(
            ILogger logger,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            List<INodeInformation> selectedNodeInformations, 
            ISaveCancelServices saveCancelServices,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            IDeviceModelProvider deviceModelProvider, 
            IMainRootNavigationItemViewModelFactory mainRootNavigationItemViewModelFactory,
            INavigationRootMenuSorter navigationRootMenuSorter,
            IDeviceTypeInfoProvider deviceTypeInfoProvider,
            INodeInformation currentNodeInformation,
            IEditableNodeModelHandler editableNodeModelHandler)
            : base(
                logger, 
                errorHandler,
                messenger,
                saveCancelServices,
                displayAreaViewModelFactory, 
                deviceModelProvider,
                mainRootNavigationItemViewModelFactory,
                navigationRootMenuSorter,
                deviceTypeInfoProvider,
                currentNodeInformation,
                editableNodeModelHandler,
                selectedNodeInformations)
        {
        }

        /// <summary>
        ///     Builds the collection of root items that belong on the navigation control menu.
        /// </summary>
        /// <returns>
        /// A <see cref="BuildMenuResult" />.
        /// <para>
        ///     A <see cref="BuildMenuResult" />. it contains all the information 
        ///     that is needed to build the navigation control menu.  
        ///     
        ///     <para>
        ///         Collection of <see cref="IRootNavigationItemViewModel"/>. This collection holds the navigation items that will
        ///         appear in the navigation control menu.
        ///     </para>
        ///     
        ///     <para>
        ///         A <see cref="Status" /> indicating the success or failure of the operation. 
        ///         If it was successful, the Status is marked with success as true 
        ///         and RootNavigationItemViewModels contains the list of root navigation items.
        ///     </para>
        /// </para>
        /// </returns>
        /// <exception cref="Exception">Failed to create TopLevelMenu. TopLevelMenu is NULL</exception>
        public override BuildMenuResult BuildMenuList()
        {
            try
            {
                // One menu provider serves every top menu in the loop, so its SelectedPage
                // reflects the most recent BuildMenu call when it is read below.
                IMenuProvider menuProvider = DeviceModelProvider.GetMenuProvider(Logger);

                List<DeviceMenu> menuList = DeviceModelProvider.GetMenus();
                List<IRootNavigationItemViewModel> result = new List<IRootNavigationItemViewModel>();
                // Menus are built in the order GetMenus returns them, and the results are appended
                // in that same order.
                foreach (DeviceMenu topMenu in menuList)
                {
                    List<ITopLevelMenuItem> tmpTopLevelMenu = null;

                    switch (topMenu)
                    {
                        // These three menus prefer the view of the currently loaded node, and fall
                        // back to the selected node's view when there is no current node or it has
                        // no view.
                        case DeviceMenu.Root:
                        case DeviceMenu.ConfigurationPages:
                        case DeviceMenu.ConfigurationPagesParam:
                            INodeInformation curNodeInfo = CurrentNodeInformation;
                            IView viewForTopLevelMenuBuild = curNodeInfo == null ? null : curNodeInfo.View;
                            if (viewForTopLevelMenuBuild != null)
                            {
                                // The null check above covers both CurrentNodeInformation and its
                                // View, so this dereference cannot fail on null.
                                tmpTopLevelMenu = menuProvider.BuildMenu(CurrentNodeInformation.View, topMenu, DeviceTypeInfoProvider);
                            }
                            else
                            {
                                tmpTopLevelMenu = menuProvider.BuildMenu(SelectedNodeInformation.View, topMenu, DeviceTypeInfoProvider);
                            }

                            break;

                        default:
                            tmpTopLevelMenu = menuProvider.BuildMenu(SelectedNodeInformation.View, topMenu, DeviceTypeInfoProvider);
                            break;
                    }

                    // A null menu aborts the whole build, not just this entry; the catch below
                    // turns it into a failed result.
                    if (tmpTopLevelMenu == null)
                    {
                        throw new Exception("Failed to create TopLevelMenu. TopLevelMenu is NULL.");
                    }

                    // SelectedPage is read right after BuildMenu so that it belongs to the menu
                    // just built.
                    List<IRootNavigationItemViewModel> rootNavigationItems = GetTopLevelMenuInfo(tmpTopLevelMenu, menuProvider.SelectedPage);
                    result.AddRange(rootNavigationItems);

                    // When the Configuration menu of a currently loaded source yields at least one
                    // item, the menus after it in the list are skipped. An empty Configuration
                    // result lets the loop continue.
                    if (topMenu == DeviceMenu.Configure
                        && SelectedNodeInformation.ViewDataSource == ViewDataSource.Currently_Loaded
                        && rootNavigationItems.Any())
                    {
                        break;
                    }
                }

                var status = new Status(status: StatusType.Success);
                // The result holds every root item collected; an empty menu list still reports
                // success with an empty collection.
                return new BuildMenuResult(status, result.AsEnumerable());
            }
            catch (Exception ex)
            {
                // The log entry carries the current view id and the selected browse path to
                // identify which node failed.
                var errorMessage = "An exception occured while processing BuildMenuListAsync.";
                var values = new List<string>();
                // The null-conditional chain leaves an empty string in the log when there is no
                // current node or view.
                values.Add(string.Format("{0}", CurrentNodeInformation?.View?.Id));
                values.Add(SelectedNodeInformation.View.BrowsePath);
                var logEntry = new LogEntry(errorMessage, values, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                Logger.Log(logEntry);

                // The type stays Success while isSuccess is false; callers must check the success
                // flag, not the type. The item collection is null on this path.
                var status = new Status(null, StatusType.Success, false);
                return new BuildMenuResult(status, null);
            }
        }
    }
}
