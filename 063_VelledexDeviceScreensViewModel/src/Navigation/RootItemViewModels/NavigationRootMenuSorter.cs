using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.Navigation.RootItemViewModels
{
    /// <summary>
    /// Implements the INavigationRootMenuSorter interface.
    /// </summary>
    /// <seealso cref="Velledex.DeviceScreens.Common.Interfaces.INavigationRootMenuSorter" />
    public class NavigationRootMenuSorter : INavigationRootMenuSorter
    {
        /// <summary>
        /// The logger is checked for null at construction, but SortByPriority does not use it.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigationRootMenuSorter"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        public NavigationRootMenuSorter(ILogger logger)
        {
            // A null logger is rejected here, so a faulty container registration fails when the
            // sorter is created, not later.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }


        /// <summary>
        /// Sorts the navigation tree menu by priority.
        /// </summary>
        /// <param name="navigationRootMenuList">The navigation root menu list.</param>
        public void SortByPriority(List<IRootNavigationItemViewModel> navigationRootMenuList)
        {
            // No sorting. Handling sorting in Main Menu.
        }
    }
}
