using System;
using System.Collections.Generic;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.Specifiers
{
    /// <summary>
    /// Specifier for creating and updating a top-level block based compare output based root menu.
    /// </summary>
    public class CompareBlockBasedRootMenuSpecifier : ICompareBlockBasedRootMenuSpecifier
    {
        #region Fields

        /// <summary>
        /// Only the constructor guarantees a non-null list; the public setters accept null
        /// afterwards, so later readers cannot assume a value.
        /// </summary>
        private IEnumerable<INavigationItemViewModel> _navigationItemViewModels;
        private LayoutFormat _layoutFormat;
        private MenuSourceType _menuSourceType;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the navigation item viewmodels which make up the root menu.
        /// </summary>
        public IEnumerable<INavigationItemViewModel> NavigationItemViewModels
        {
            get { return _navigationItemViewModels; }
            set { _navigationItemViewModels = value; }
        }

        /// <summary>
        /// Gets or sets the layout format.
        /// </summary>
        public LayoutFormat LayoutFormat
        {
            get { return _layoutFormat; }
            set { _layoutFormat = value; }
        }

        /// <summary>
        /// Gets or sets the MenuSourceType.
        /// </summary>
        public MenuSourceType MenuSourceType
        {
            get { return _menuSourceType; }
            set { _menuSourceType = value; }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CompareBlockBasedRootMenuSpecifier"/> class.
        /// </summary>
        /// <param name="navigationItemViewModels">The navigation item viewmodels which make up the root menu.</param>
        /// <param name="layoutFormat">The layout format.</param>
        /// <param name="menuSourceType">The MenuSourceType</param>
        public CompareBlockBasedRootMenuSpecifier(IEnumerable<INavigationItemViewModel> navigationItemViewModels, LayoutFormat layoutFormat, MenuSourceType menuSourceType)
        {
            // The list is checked for null but not for emptiness, so an empty sequence is accepted
            // as a root menu with no items.
            if (navigationItemViewModels == null)
                throw new ArgumentNullException("navigationItemViewModels");
            // The values are stored through the public setters, which perform no checks of their
            // own.
            LayoutFormat = layoutFormat;
            MenuSourceType = menuSourceType;
            // The sequence is kept as given and is not copied, so a lazily evaluated sequence is
            // enumerated again each time it is read.
            NavigationItemViewModels = navigationItemViewModels;
        }
        #endregion Constructor
    }
}
