using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velledex.DeviceModel.Core.Helpers;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceModel.Core.Logging;
using Velledex.DeviceModel.Core.Models;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceModel.Core
{
    /// <summary>
    /// Menu Provider that creates the menus for a device
    /// </summary>
    public class MenuProvider : IMenuProvider
    {
        /// <summary>
        /// The logger is stored as given and never null-checked here, but the handheld BuildMenu
        /// always logs through it.
        /// </summary>
        private readonly Velledex.CCS.Common.Logging.Interfaces.ILogger logger;
        private readonly IDeviceProtocolRule deviceProtocolRule;
        private readonly IDeviceDataSource deviceDataSource;
        private Page _selectedPage;
        public Page SelectedPage
        {
            get { return _selectedPage; }
        }
        public MenuProvider(Velledex.CCS.Common.Logging.Interfaces.ILogger logger, IDeviceProtocolRule deviceProtocolRule, Page selectedPage)
        {
            if (deviceProtocolRule == null)
            {
                throw new ArgumentNullException("deviceProtocolRule");
            }

            // Every provider creates its own data source from the same logger, and it is passed to
            // every menu builder this provider runs.
            this.deviceDataSource = new DeviceDataSource(logger);
            this.deviceProtocolRule = deviceProtocolRule;
            // The selected page is only stored and exposed through SelectedPage; no menu building
            // here reads it.
            _selectedPage = selectedPage;
            this.logger = logger;
        }

        /// <summary>
        /// Builds the menu for online and offline devices
        /// </summary>
        /// <param name="view">Client view</param>
        /// <param name="menu">Device menu</param>
        /// <param name="deviceTypeInfoProvider">Device type information provider</param>
        /// <returns>Menu that contains the Top level menu items</returns>
        public List<ITopLevelMenuItem> BuildMenu(CCS.Client.Interfaces.IView view, DeviceMenu menu, IDeviceTypeInfoProvider deviceTypeInfoProvider)
        {
            // Wraps the single menu in a one-item list and forwards to the single-view overload,
            // so the early stop there fires once one top-level item has been produced.
            var menus = new List<DeviceMenu> { menu };
            return BuildMenu(view, menus, deviceTypeInfoProvider);
        }

        /// <summary>
        /// Builds the menu for online and offline devices
        /// </summary>
        /// <param name="views">Client views</param>
        /// <param name="menus">Device menus</param>
        /// <param name="deviceTypeInfoProvider">Device type information provider</param>
        /// <returns>Menu that contains the Top level menu items</returns>
        public List<ITopLevelMenuItem> BuildMenu(List<CCS.Client.Interfaces.IView> views, List<DeviceMenu> menus, IDeviceTypeInfoProvider deviceTypeInfoProvider)
        {
            if (views == null)
            {
                throw new ArgumentNullException("views");
            }

            // Compare mode reads views[0] and views[1], so fewer than two views is rejected up
            // front. Views after the second are ignored.
            if (views.Count <= 1)
            {
                throw new InvalidDataException("BuildMenuAsync failed to received multiple views.");
            }

            if (deviceTypeInfoProvider == null)
            {
                throw new ArgumentNullException("deviceTypeInfoProvider");
            }

            List<ITopLevelMenuItem> topLevelMenuItems = new List<ITopLevelMenuItem>();

            // The protocol rule decides which builders run and in what order. Each key is a
            // builder, and its value is the process handed to that builder through the specifier.
            var menuBuilderProcesses = deviceProtocolRule.GetMenuBuilderProcess();

            // Builders run in the order the dictionary yields its keys. Reordering them changes
            // which builders contribute before the early stop.
            foreach (var menuBuilderKey in menuBuilderProcesses.Keys)
            {
                // Every builder gets the same two views and the full menu list. Only the process
                // value differs per builder.
                var specifier = new CompareMenuBuilderSpecifier(views[0], views[1], menus, menuBuilderProcesses[menuBuilderKey]);
                var menuBuilderItems = menuBuilderKey.Build(specifier, deviceTypeInfoProvider, deviceDataSource);
                topLevelMenuItems.AddRange(menuBuilderItems);

                //check menus are inserted before removal of promoted menus //38341243
                if (topLevelMenuItems.Count == menus.Count)
                {
                    // Stops only when the total exactly equals the number of requested menus. If a
                    // builder returns extra items and overshoots, for example 3 items for 2 menus,
                    // the count never matches and every remaining builder still runs. An empty
                    // menu list does not stop at 0 before the first build, because the check
                    // follows the first AddRange.
                    break;
                }
            }

            return topLevelMenuItems;
        }

        /// <summary>
        /// Builds the menu for handheld devices
        /// </summary>
        /// <param name="view">Client view</param>
        /// <param name="menus">Device menus</param>
        /// <param name="deviceTypeInfoProvider">Device type information provider</param>
        /// <returns>Menu that contains the Top level menu items</returns>
        public List<ITopLevelMenuItem> BuildMenu(CCS.Client.Interfaces.IView view, List<DeviceMenu> menus, IDeviceTypeInfoProvider deviceTypeInfoProvider)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            if (deviceTypeInfoProvider == null)
            {
                throw new ArgumentNullException("deviceTypeInfoProvider");
            }

            List<ITopLevelMenuItem> topLevelMenuItems = new List<ITopLevelMenuItem>();
            var menuBuilderProcesses = deviceProtocolRule.GetMenuBuilderProcess();
            // view.Id is logged before any builder runs, so the entry appears even if a builder
            // throws.
            MenuBuilderLogEntry logMessage = new MenuBuilderLogEntry(String.Format("Building Menu for [{0}].", view.Id), System.Diagnostics.TraceEventType.Information);
            this.logger.Log(logMessage);

            foreach (var menuBuilderKey in menuBuilderProcesses.Keys)
            {
                // Unlike compare mode, a null menus list is not rejected here. It would surface
                // later, at menus.Count or inside a builder.
                var specifier = new MenuBuilderSpecifier(view, menus, menuBuilderProcesses[menuBuilderKey]);
                var menuBuilderItems = menuBuilderKey.Build(specifier, deviceTypeInfoProvider, deviceDataSource);
                topLevelMenuItems.AddRange(menuBuilderItems);

                //check menus are inserted before removal of promoted menus //38341243
                if (topLevelMenuItems.Count == menus.Count)
                {
                    // Same rule as the compare overload: stop as soon as the accumulated item
                    // count equals menus.Count, for example 2 menus giving 1 item and then 1 more.
                    break;
                }
            }

            return topLevelMenuItems;
        }
    }
}
