using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceModel.Core.Logging;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Behaviors;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceModel.Core.RootMenuRules
{
    /// <summary>
    /// Abstract class holding the Root Menu Rule implementation
    /// </summary>
    public abstract class BaseRootMenuRule : IMenuRule
    {
        protected readonly ILogger Logger;
        private LayoutStyle layoutStyle;
        
        /// <summary>
        /// Filled by each derived constructor. It maps a menu kind to the browse name used to find
        /// its top-level group, and kinds absent from it are treated as invalid by IsMenuValid.
        /// </summary>
        protected Dictionary<DeviceMenu, string> RootMenus = new Dictionary<DeviceMenu, string>();

        protected BaseRootMenuRule(LayoutStyle layoutStyle, ILogger logger)
        {
            this.layoutStyle = layoutStyle;
            this.Logger = logger;
        }

        /// <summary>
        /// Retrieve the top level functional group
        /// If not present, returns null
        /// </summary>
        /// <param name="functionalGroups">List of top level mentu items</param>
        /// <param name="menu">menu to get</param>
        /// <returns>Returns the Top level menu items</returns>
        public virtual ITopLevelFunctionalGroup TryGetMenu(List<ITopLevelFunctionalGroup> functionalGroups, DeviceMenu menu)
        {
            if (IsMenuValid(menu))
            {
                // This is a substring match, not an equality match, so "device_root_menu" also
                // matches any browse name that contains it. The first group in list order wins,
                // and the result is null if none match.
                return functionalGroups.FirstOrDefault(x => x.BrowseName.Contains(RootMenus[menu]));
            }

            MenuBuilderLogEntry logMessage = new MenuBuilderLogEntry(String.Format("[{0}] is not a valid Menu.", menu), System.Diagnostics.TraceEventType.Warning);
            Logger.Log(logMessage);
            return null;
        }

        /// <summary>
        /// Retrieve the top level functional group corresponding to provided root menu browser name.
        /// If not present, returns null
        /// </summary>
        public ITopLevelFunctionalGroup TryGetMenu(List<ITopLevelFunctionalGroup> functionalGroups, string rootMenu)
        {
            if (!String.IsNullOrEmpty(rootMenu))
            {
                // Also a substring match against the caller's name. Null or empty names are
                // refused, since an empty string would be contained in every browse name.
                return functionalGroups.FirstOrDefault(x => x.BrowseName.Contains(rootMenu));
            }

            MenuBuilderLogEntry logMessage = new MenuBuilderLogEntry("rootMenu name provided is not either null or empty.", System.Diagnostics.TraceEventType.Warning);
            Logger.Log(logMessage);
            return null;
        }

        /// <summary>
        /// checks if the rootmenu is valid or not
        /// </summary>
        /// <param name="menu">Device menu</param>
        /// <returns>True if menu name is present in rootmenu else false</returns>
        protected bool IsMenuValid(DeviceMenu menu)
        {
            // The same browse name may back several menu kinds, as in the handheld block rule;
            // validity depends only on the key.
            return this.RootMenus.ContainsKey(menu);
        }

        /// <summary>
        /// Retrieves the layout style from the Uid
        /// </summary>
        /// <param name="dataSource">Device data source</param>
        /// <param name="functionalGroup">Functional group</param>
        /// <returns>Layout style</returns>
        public virtual LayoutStyle GetMenuLayoutFromUid(IDeviceDataSource dataSource, ITopLevelFunctionalGroup functionalGroup)
        {
            // Only a UID layout that is an IUidTable gives the Uid style. Any other result,
            // including null, falls back to Menu.
            if (dataSource.GetUidLayout(functionalGroup) is IUidTable)
            {
                return LayoutStyle.Table;
            }

            return LayoutStyle.Cyvovan;
        }

        /// <summary>
        /// Retreives the layout style for a device
        /// </summary>
        /// <returns>Layout style</returns>
        public virtual LayoutStyle GetMenuLayout()
        {
            return layoutStyle;
        }

        /// <summary>
        /// Retreives the menu type for a device
        /// </summary>
        /// <returns>Menu source type</returns>
        public virtual MenuSourceType GetMenuType()
        {
            return MenuSourceType.DTM;
        }

        /// <summary>
        /// Set layout style based on the type
        /// </summary>
        /// <param name="layoutStyle">Layout style</param>
        public void SetMenuLayout(LayoutStyle layoutStyle)
        {
            // Overrides the style given to the constructor for every later GetMenuLayout call on
            // this instance.
            this.layoutStyle = layoutStyle;
        }

        /// <summary>
        /// Retreives the appropriate behaviour for each root menu
        /// </summary>
        /// <returns>Renderer behaviour</returns>
        public virtual IRendererBehavior GetBehavior()
        {
            // A new behaviour instance is returned on each call.
            return new DefaultOnlineRendererBehavior();
        }
    }
}
