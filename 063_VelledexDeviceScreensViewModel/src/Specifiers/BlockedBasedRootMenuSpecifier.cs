using System;
using System.Collections.Generic;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.Specifiers
{
    /// <summary>
    /// This will hold information needed to get the root menu's when nodes menu's have been inheriting from another node and we need to
    /// pass new for all the nav menu's from the block
    /// </summary>
    public class BlockedBasedRootMenuSpecifier : IRootNavigationMenuSpecifier
    {
        /// <summary>
        /// Only the navigation items are null-checked; layout format and menu source type are value
        /// arguments taken as passed.
        /// </summary>
        public BlockedBasedRootMenuSpecifier(IEnumerable<INavigationItemViewModel> navigationItemViewModels, LayoutFormat layoutFormat, MenuSourceType menuSourceType)
        {
            if (null == navigationItemViewModels)
                throw new ArgumentNullException("navigationItemViewModels");

            LayoutFormat = layoutFormat;
            MenuSourceType = menuSourceType;
            // The sequence is kept as given, not copied, so a lazy enumerable is evaluated each
            // time a consumer enumerates it.
            NavigationItemViewModels = navigationItemViewModels;
        }

        public IEnumerable<INavigationItemViewModel> NavigationItemViewModels { get; private set; }
        public LayoutFormat LayoutFormat { get; private set; }
        public MenuSourceType MenuSourceType { get; private set; }
    }
}
