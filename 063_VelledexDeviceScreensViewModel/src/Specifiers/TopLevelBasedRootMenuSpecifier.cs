using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.Specifiers
{
    /// <summary>
    /// Specifies a root navigation item built from a device's top-level functional group.
    /// </summary>
    public class TopLevelBasedRootMenuSpecifier : IRootNavigationMenuSpecifier
    {
        /// <summary>
        /// Initializes the specifier; the top-level group is required.
        /// </summary>
        public TopLevelBasedRootMenuSpecifier(ITopLevelFunctionalGroup topLevelFunctionalGroup, LayoutFormat layoutFormat, MenuSourceType menuSourceType, Page selectedRootMenuOnStartup, bool isExpanded)
        {
            if (topLevelFunctionalGroup == null)
            {
                throw new ArgumentNullException("topLevelFunctionalGroup");
            }

            TopLevelFunctionalGroup = topLevelFunctionalGroup;
            LayoutFormat = layoutFormat;
            MenuSourceType = menuSourceType;
            SelectedRootMenuOnStartup = selectedRootMenuOnStartup;
            IsExpanded = isExpanded;
        }

        /// <summary>Gets the top-level functional group the root item shows.</summary>
        public ITopLevelFunctionalGroup TopLevelFunctionalGroup { get; private set; }

        /// <summary>Gets the layout format of the group.</summary>
        public LayoutFormat LayoutFormat { get; private set; }

        /// <summary>Gets where the menu comes from.</summary>
        public MenuSourceType MenuSourceType { get; private set; }

        /// <summary>Gets the page selected when the screen starts.</summary>
        public Page SelectedRootMenuOnStartup { get; private set; }

        /// <summary>Gets a value indicating whether the root item starts expanded.</summary>
        public bool IsExpanded { get; private set; }
    }
}
