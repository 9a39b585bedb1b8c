using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.Specifiers
{
    /// <summary>
    /// Encapsulates the information required for the INavigationItemViewModelFactory to create a navigation item viewmodel.
    /// </summary>
    public class NavigationItemVmCreationSpecifier : INavigationItemVmCreationSpecifier
    {
        #region Fields

        /// <summary>
        /// All fields are read-only and set once in the constructor; the class holds no state that
        /// changes after creation.
        /// </summary>
        private readonly string _navigationItemPath;
        private readonly string _label;
        /// <summary>
        /// Help is not validated and may be null or empty.
        /// </summary>
        private readonly string _help;
        private readonly LayoutFormat _layoutFormat;
        /// <summary>
        /// The UID layout is not validated and may be null, so code using UidLayout must handle the
        /// missing case.
        /// </summary>
        private readonly IUidLayout _uidLayout;
        private readonly INavigationItemViewModelFactory _navigationItemViewModelFactory;
        private readonly IDeviceScreenErrorHandler _deviceScreenErrorHandler;
        private readonly IDeviceMessenger _messenger;
        private readonly string _rootMenuLabel;
        /// <summary>
        /// The root menu is not validated and may be null.
        /// </summary>
        private readonly DeviceMenu _rootMenu;
        private readonly ISaveCancelServices _saveCancelServices;
        private readonly INodeModelHandler _nodeModelHandler;
        /// <summary>
        /// The node id is stored without a check; the constructor documents that it can be null.
        /// </summary>
        private readonly NodeId _nodeId;
        #endregion

        #region Properties

        /// <summary>
        /// Gets the navigation item path.
        /// </summary>
        public string NavigationItemPath
        {
            get { return _navigationItemPath; }
        }

        /// <summary>
        /// Gets the label.
        /// </summary>
        public string Label
        {
            get { return _label; }
        }

        /// <summary>
        /// Gets the help URL.
        /// </summary>
        public string Help
        {
            get { return _help; }
        }

        /// <summary>
        /// Gets the layout format.
        /// </summary>
        public LayoutFormat LayoutFormat
        {
            get { return _layoutFormat; }
        }

        /// <summary>
        /// Gets the UID layout details.
        /// </summary>
        public IUidLayout UidLayout
        {
            get { return _uidLayout; }
        }

        /// <summary>
        /// Gets service that creates view model modes for the sidebar and main window.
        /// </summary>
        public INavigationItemViewModelFactory NavigationItemViewModelFactory
        {
            get { return _navigationItemViewModelFactory; }
        }

        /// <summary>
        /// Gets service for handling errors while parsing device screen, retrieving and building navigation items.
        /// </summary>
        public IDeviceScreenErrorHandler ErrorHandler
        {
            get { return _deviceScreenErrorHandler; }
        }

        /// <summary>
        /// Gets the Device Ui messenger.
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
        /// Gets the node id.
        /// </summary>
        public NodeId NodeId
        {
            get { return _nodeId; }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigationItemVmCreationSpecifier"/> class.
        /// </summary>
        /// <param name="label">The label.</param>
        /// <param name="navigationItemPath">The navigation item path.</param>
        /// <param name="layoutFormat">The layout format.</param>
        /// <param name="uidLayout">The UID layout details.</param>
        /// <param name="navigationItemViewModelFactory">Service that creates view model modes for the sidebar menu and main output window</param>
        /// <param name="deviceScreenErrorHandler">Service for handling errors while parsing device screen, retrieving and building navigation items.</param>
        /// <param name="messenger">The DeviceUI messenger.</param>
        /// <param name="rootMenuLabel">The Parent menu.</param>
        /// <param name="rootMenu">The root menu.</param>
        /// <param name="saveCancelServices">The service providing the Save and Cancel functionality.</param>
        /// <param name="nodeModelHandler">The service providing the NodeModel scope functionality.</param>
        /// <param name="help">The help URL.</param>
        /// <param name="nodeId">The node id. Can be NULL.</param>
        public NavigationItemVmCreationSpecifier(string label, string navigationItemPath, LayoutFormat layoutFormat,IUidLayout uidLayout, INavigationItemViewModelFactory navigationItemViewModelFactory, IDeviceScreenErrorHandler deviceScreenErrorHandler, IDeviceMessenger messenger, string rootMenuLabel, DeviceMenu rootMenu, ISaveCancelServices saveCancelServices, INodeModelHandler nodeModelHandler, string help, NodeId nodeId)
        {
            // Empty strings are rejected here as well as null, yet the exception raised is
            // ArgumentNullException for both, so an empty label and a null label produce the same
            // exception type.
            if (string.IsNullOrEmpty(label))
                throw new ArgumentNullException("label");
            if (string.IsNullOrEmpty(navigationItemPath))
                throw new ArgumentNullException("navigationItemPath");
            if (navigationItemViewModelFactory == null)
                throw new ArgumentNullException("navigationItemViewModelFactory");
            if (deviceScreenErrorHandler == null)
                throw new ArgumentNullException("deviceScreenErrorHandler");
            if (messenger == null)
                throw new ArgumentNullException("messenger");
            // The root menu label must be non-empty here too, matching the rule in
            // GetNavigationItemListFromUidSpecifier, although that class reports it with
            // ArgumentException instead.
            if(string.IsNullOrEmpty(rootMenuLabel))
                throw new ArgumentNullException("rootMenuLabel");
            if(saveCancelServices == null)
                throw new ArgumentNullException("saveCancelServices");
            if(nodeModelHandler == null)
                throw new ArgumentNullException("nodeModelHandler");

            // Assignment happens only after every check has passed, so a thrown exception never
            // leaves a half-filled instance.
            _label = label;
            _help = help;
            _navigationItemPath = navigationItemPath;
            _layoutFormat = layoutFormat;
            _uidLayout = uidLayout;
            _navigationItemViewModelFactory = navigationItemViewModelFactory;
            _deviceScreenErrorHandler = deviceScreenErrorHandler;
            _messenger = messenger;
            _rootMenuLabel = rootMenuLabel;
            _rootMenu = rootMenu;
            _saveCancelServices = saveCancelServices;
            _nodeModelHandler = nodeModelHandler;
            _nodeId = nodeId;
        }
        #endregion
    }
}
