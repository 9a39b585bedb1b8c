using System.Collections.Generic;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Interface to specify the details required to create the CompareBlockBasedRoot menu
    /// </summary>
    public interface ICompareBlockBasedRootMenuSpecifier : IRootNavigationMenuSpecifier
    {
        /// <summary>
        /// Get or Set the NavigationItemViewModels.
        /// </summary>
        IEnumerable<INavigationItemViewModel> NavigationItemViewModels { get; set; }

        /// <summary>
        /// Get or Set LayoutFormat.
        /// </summary>
        LayoutFormat LayoutFormat { get; set; }

        /// <summary>
        /// Get or Set MenuSourceType.
        /// </summary>
        MenuSourceType MenuSourceType { get; set; }
    }
}
