using System;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.Specifiers
{
    /// <summary>
    /// Represents all of the necessary parameters to build a Parameters (Tabbed) root menu from a Block.
    /// </summary>
    public class BuildMenuListSpecifier : IBuildMenuListSpecifier
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BuildMenuListSpecifier"/> class.
        /// </summary>
        /// <param name="layoutFormat">The desired layout format.</param>
        /// <param name="menuSourceType">The desired menu type to build from.</param>
        /// <param name="selectedPage">The selected or current editing page.</param>
        /// <param name="messenger">The messenger to handle navigation item callbacks.</param>
        /// <param name="errorHandler">The error handler to handle exceptions during the building of the menu's and navigation items.</param>
        /// <param name="displayAreaViewModelFactory">The factory object to create display area items.</param>
        /// <param name="deviceNodeModelHandler">The Device to search for device settings in.</param>
        /// <param name="compareNodeModelHandler">The Compare Model to search for device settings in.</param>
        public BuildMenuListSpecifier(
            LayoutFormat layoutFormat,
            MenuSourceType menuSourceType,
            Page selectedPage,
            IDeviceMessenger messenger,
            IDeviceScreenErrorHandler errorHandler,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler deviceNodeModelHandler,
            ICompareNodeModelHandler compareNodeModelHandler
        )
        {
            // Every reference argument except selectedPage is required; a missing one fails here
            // instead of partway through building the menu.
            if (null == messenger)
            {
                throw new ArgumentNullException("messenger");
            }

            if (null == errorHandler)
            {
                throw new ArgumentNullException("errorHandler");
            }

            if (null == displayAreaViewModelFactory)
            {
                throw new ArgumentNullException("displayAreaViewModelFactory");
            }

            if (null == deviceNodeModelHandler)
            {
                throw new ArgumentNullException("deviceNodeModelHandler");
            }

            if (null == compareNodeModelHandler)
            {
                throw new ArgumentNullException("compareNodeModelHandler");
            }

            _layoutFormat = layoutFormat;
            _menuSourceType = menuSourceType;
            // selectedPage is not validated and may be null, in which case
            // SelectedRootMenuOnStartup is null too.
            _selectedPage = selectedPage;
            _messenger = messenger;
            _errorHandler = errorHandler;
            _displayAreaViewModelFactory = displayAreaViewModelFactory;
            _deviceNodeModelHandler = deviceNodeModelHandler;
            // The compare model handler is required even when no comparison is shown, because the
            // constructor rejects null for it.
            _compareNodeModelHandler = compareNodeModelHandler;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// The desired layout format that the navigation menu should be presented in.
        /// </summary>
        public LayoutFormat LayoutFormat { get { return _layoutFormat; } }

        /// <summary>
        /// The desired menu type to build from.
        /// </summary>
        public MenuSourceType MenuSourceType { get { return _menuSourceType; } }

        /// <summary>
        /// The selected or current editing page.
        /// </summary>
        public Page SelectedRootMenuOnStartup { get { return _selectedPage; } }

        /// <summary>
        /// The Messenger which will handling navigation item callbacks.
        /// </summary>
        public IDeviceMessenger Messenger { get { return _messenger; } }

        /// <summary>
        /// The object responsible for handling exceptions throughout the building of the menu's and navigation items.
        /// </summary>
        public IDeviceScreenErrorHandler ErrorHandler { get { return _errorHandler; } }

        /// <summary>
        /// The factory object to create display area items.
        /// </summary>
        public IDisplayAreaViewModelFactory DisplayAreaViewModelFactory { get { return _displayAreaViewModelFactory; } }

        /// <summary>
        /// The Node Model to search for children within.
        /// </summary>
        public INodeModelHandler DeviceNodeModelHandler { get { return _deviceNodeModelHandler; } }

        /// <summary>
        /// The Compare Model to search for children within.
        /// </summary>
        public ICompareNodeModelHandler CompareNodeModelHandler { get { return _compareNodeModelHandler; } }

        #endregion

        #region Implementation

        /// <summary>
        /// All fields are readonly, so one specifier describes a single menu build and cannot be
        /// reused with changed parameters.
        /// </summary>
        private readonly LayoutFormat _layoutFormat;
        private readonly MenuSourceType _menuSourceType;
        private readonly Page _selectedPage;
        private readonly IDeviceMessenger _messenger;
        private readonly IDeviceScreenErrorHandler _errorHandler;
        private readonly IDisplayAreaViewModelFactory _displayAreaViewModelFactory;
        private readonly INodeModelHandler _deviceNodeModelHandler;
        private readonly ICompareNodeModelHandler _compareNodeModelHandler;

        #endregion
    }
}
