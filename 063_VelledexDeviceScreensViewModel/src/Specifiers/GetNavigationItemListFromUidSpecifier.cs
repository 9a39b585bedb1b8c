using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.Specifiers
{
    /// <summary>
    /// Encapsulates the information required for eh INavigationItemViewModelFactory to create a navigation item viewmodel from the supplied uid information.
    /// </summary>
    public class GetNavigationItemListFromUidSpecifier : IGetNavigationItemListFromUidSpecifier
    {
        #region Fields

        /// <summary>
        /// Every field is read-only and set once in the constructor, so the getters return whatever
        /// the caller supplied.
        /// </summary>
        private readonly IUid _uid;
        private readonly MenuSourceType _menuSourceType;
        private readonly LayoutFormat _layoutFormat;
        private readonly IDeviceScreenErrorHandler _errorHandler;
        private readonly IDeviceMessenger _messenger;
        /// <summary>
        /// Unlike the other fields this is not readonly, but nothing in this class writes it after
        /// construction.
        /// </summary>
        private string _rootMenuLabel;
        /// <summary>
        /// The root menu is not checked on creation and may be null; callers reading RootMenu must
        /// allow for that.
        /// </summary>
        private readonly DeviceMenu _rootMenu;
        private readonly ISaveCancelServices _saveCancelServices;
        private readonly INodeModelHandler _nodeModelHandler;
        private readonly string _navigationItemPath;
        #endregion

        #region Properties

        /// <summary>
        /// Gets uid from which the navigation item list has been obtained.
        /// </summary>
        public IUid Uid
        {
            get { return _uid; }
        }

        /// <summary>
        /// Gets MenuSourceType from which the navigation item list has been obtained.
        /// </summary>
        public MenuSourceType MenuSourceType
        {
            get { return _menuSourceType; }
        }

        /// <summary>
        /// Gets DeviceUI LayoutFormat from which the navigation item list has been obtained.
        /// </summary>
        public LayoutFormat LayoutFormat
        {
            get { return _layoutFormat; }
        }

        /// <summary>
        /// Gets service for handling errors while parsing device screen, retrieving and building navigation items.
        /// </summary>
        public IDeviceScreenErrorHandler ErrorHandler
        {
            get { return _errorHandler; }
        }

        /// <summary>
        /// Gets the DeviceUI messenger.
        /// </summary>
        public IDeviceMessenger Messenger
        {
            get { return _messenger; }
        }

        /// <summary>
        /// Gets the parent menu.
        /// </summary>
        public string RootMenuLabel
        {
            get { return _rootMenuLabel; }
        }

        /// <summary>
        /// Gets the root menu.
        /// </summary>
        public DeviceMenu RootMenu
        {
            get { return _rootMenu; }
        }

        /// <summary>
        /// Gets the service providing the Save and Cancel functionality.
        /// </summary>
        public ISaveCancelServices SaveCancelServices
        {
            get { return _saveCancelServices; }
        }

        /// <summary>
        /// Gets the service providing the nodemodel scope functionality.
        /// </summary>
        public INodeModelHandler NodeModelHandler
        {
            get { return _nodeModelHandler; }
        }

        /// <summary>
        /// Gets the navigation item path from which the navigation item list has been obtained.
        /// </summary>
        public string NavigationItemPath
        {
            get { return _navigationItemPath; }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GetNavigationItemListFromUidSpecifier"/> class.
        /// </summary>
        /// <param name="uid">The device uid from which the navigation item list has been obtained.</param>
        /// <param name="menuSourceType">The type of menu source.</param>
        /// <param name="layoutFormat">The type of DeviceUI layout.</param>
        /// <param name="errorHandler">Service for handling errors while parsing device screen, retrieving and building navigation items.</param>
        /// <param name="messenger">The DeviceUI messenger.</param>
        /// <param name="rootMenuLabel">The Parent menu.</param>
        /// <param name="navigationItemPath">The navigation item path from which the navigation item list has been obtained.</param>
        /// <param name="rootMenu">The root menu.</param>
        /// <param name="saveCancelServices">The service providing the Save and Cancel functionality.</param>
        /// <param name="nodeModelHandler">The service providing the nodemodel scope functionality.</param>
        public GetNavigationItemListFromUidSpecifier(IUid uid, MenuSourceType menuSourceType, LayoutFormat layoutFormat, IDeviceScreenErrorHandler errorHandler, IDeviceMessenger messenger, string rootMenuLabel, string navigationItemPath, DeviceMenu rootMenu, ISaveCancelServices saveCancelServices, INodeModelHandler nodeModelHandler)
        {
            // The checks run before any field is assigned, so a failing argument leaves no partly
            // built specifier behind.
            if (uid == null)
                throw new ArgumentNullException("uid");
            if (errorHandler == null)
                throw new ArgumentNullException("errorHandler");
            if (messenger == null)
                throw new ArgumentNullException("messenger");
            // A label that is null or empty is rejected with ArgumentException rather than
            // ArgumentNullException, so a caller catching only the null case will not catch this
            // one.
            if (string.IsNullOrEmpty(rootMenuLabel))
                throw new ArgumentException("rootMenuLabel");
            if (saveCancelServices == null)
                throw new ArgumentNullException("saveCancelServices");
            // The path follows the same rule as the label: null and "" both fail, but a
            // whitespace-only path such as " " is accepted.
            if (string.IsNullOrEmpty(navigationItemPath))
                throw new ArgumentException("navigationItemPath");
            if (nodeModelHandler == null)
                throw new ArgumentNullException("nodeModelHandler");

            _uid = uid;
            // MenuSourceType and LayoutFormat are value types, so any value, including one outside
            // the named members, passes through unchecked.
            _menuSourceType = menuSourceType;
            _layoutFormat = layoutFormat;
            _errorHandler = errorHandler;
            _messenger = messenger;
            _rootMenuLabel = rootMenuLabel;
            _rootMenu = rootMenu;
            _saveCancelServices = saveCancelServices;
            _nodeModelHandler = nodeModelHandler;
            _navigationItemPath = navigationItemPath;
        }
        #endregion
    }
}
