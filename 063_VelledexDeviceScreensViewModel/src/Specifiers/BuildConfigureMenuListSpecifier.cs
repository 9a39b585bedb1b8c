using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.Specifiers
{
    /// <summary>
    /// Represents all the necessary parameters to build a Configure (Tree) menu from a Block.
    /// </summary>
    public class BuildConfigureMenuListSpecifier : IBuildConfigureMenuSpecifier
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BuildConfigureMenuListSpecifier"/> class.
        /// </summary>
        /// <param name="deviceView">The deviceView to base the navigation items on.</param>
        /// <param name="menuSourceType">Determine whether we are getting the menu from a Block or Device.</param>
        /// <param name="messenger">The messenger to handle navigation item callbacks.</param>
        /// <param name="deviceNodeModelHandler">The device model to search for children in.</param>
        public BuildConfigureMenuListSpecifier(IView deviceView, MenuSourceType menuSourceType, IDeviceMessenger messenger, INodeModelHandler deviceNodeModelHandler)
        {
            // The three reference arguments are validated up front so the menu builder can use
            // them without null checks; menuSourceType is a value and is not validated.
            if (null == deviceView)
                throw new ArgumentNullException("deviceView");

            if (null == messenger)
                throw new ArgumentNullException("messenger");

            if (null == deviceNodeModelHandler)
                throw new ArgumentNullException("deviceNodeModelHandler");

            // All values are stored in readonly fields, so the specifier cannot change after
            // construction.
            _deviceView = deviceView;
            _menuSourceType = menuSourceType;
            _messenger = messenger;
            _deviceNodeModelHandler = deviceNodeModelHandler;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The Block to base the navigation items on.
        /// </summary>
        public IView DeviceView { get { return _deviceView; } }

        /// <summary>
        /// Whether we are building from the Device or Block.
        /// </summary>
        public MenuSourceType MenuSourceType { get { return _menuSourceType; } }

        /// <summary>
        /// The Messenger which will handling navigation item callbacks.
        /// </summary>
        public IDeviceMessenger Messenger { get { return _messenger; } }

        /// <summary>
        /// The Node Model to search for children within.
        /// </summary>
        public INodeModelHandler DeviceNodeModelHandler { get { return _deviceNodeModelHandler; } }
        #endregion

        #region Implementation

        private readonly IView _deviceView;
        private readonly MenuSourceType _menuSourceType;
        private readonly IDeviceMessenger _messenger;
        private readonly INodeModelHandler _deviceNodeModelHandler;

        #endregion
    }
}
