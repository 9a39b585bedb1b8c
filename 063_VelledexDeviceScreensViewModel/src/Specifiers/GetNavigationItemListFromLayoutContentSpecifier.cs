/*
 * Holds the fixed set of inputs needed to build a navigation item list from UID layout content:
 * the layout content, menu source type, layout format, error handler, messenger, root menu label,
 * path and menu, save/cancel services and node model handler. The constructor validates the
 * reference arguments it requires, then stores each argument in a readonly field that a getter
 * exposes. Consumers read the properties after construction, and nothing here changes them later.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.Specifiers
{
    public class GetNavigationItemListFromLayoutContentSpecifier :
        IGetNavigationItemListFromLayoutContentSpecifier,
        IGetNavigationItemListSpecifier
    {
        private readonly Common.Interfaces.IDeviceScreenErrorHandler _errorHandler;
        /// <summary>
        /// Set from the rootMenuNavigationItemPath constructor argument and exposed as
        /// NavigationItemPath; it is not checked, so a null or empty path is kept.
        /// </summary>
        private readonly string _navigationItemPath;
        private readonly IUidLayoutContent _uidLayoutContent;
        private readonly MenuSourceType _menuSourceType;
        private readonly LayoutFormat _layoutFormat;
        private readonly Common.Interfaces.IDeviceMessenger _messenger;
        private readonly string _rootMenuLabel;
        private readonly DeviceMenu _rootMenu;
        private readonly ISaveCancelServices _saveCancelServices;
        private readonly INodeModelHandler _nodeModelHandler;

        public string NavigationItemPath { get { return _navigationItemPath; } }
        public IUidLayoutContent UidLayoutContent { get { return _uidLayoutContent; } }
        public MenuSourceType MenuSourceType { get { return _menuSourceType; } }
        public LayoutFormat LayoutFormat { get { return _layoutFormat; } }
        public IDeviceScreenErrorHandler ErrorHandler { get { return _errorHandler; } }
        public IDeviceMessenger Messenger { get { return _messenger; } }
        public string RootMenuLabel { get { return _rootMenuLabel; } }
        public DeviceMenu RootMenu { get { return _rootMenu; } }
        public ISaveCancelServices SaveCancelServices { get { return _saveCancelServices; } }
        public INodeModelHandler NodeModelHandler { get { return _nodeModelHandler; } }

        public GetNavigationItemListFromLayoutContentSpecifier(
            IUidLayoutContent layoutContent,
            MenuSourceType menuSourceType,
            LayoutFormat layoutFormat,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            string rootMenuLabel,
            string rootMenuNavigationItemPath,
            DeviceMenu rootMenu,
            ISaveCancelServices saveCancelServices,
            INodeModelHandler nodeModelHandler)
        {
            // Validation happens before any field is set, so a failing argument leaves no partly
            // built object. The checks run in this order, so the first bad argument in the
            // sequence decides which exception is thrown.
            if (layoutContent == null) throw new ArgumentNullException("layoutContent");
            if (errorHandler == null) throw new ArgumentNullException("errorHandler");
            if (messenger == null) throw new ArgumentNullException("messenger");
            // Both null and empty labels raise ArgumentException rather than
            // ArgumentNullException, while a label of only spaces, such as " ", passes.
            if (string.IsNullOrEmpty(rootMenuLabel)) throw new ArgumentException("rootMenuLabel");
            if (saveCancelServices == null) throw new ArgumentNullException("saveCancelServices");
            if (nodeModelHandler == null) throw new ArgumentNullException("nodeModelHandler");
            _uidLayoutContent = layoutContent;
            _menuSourceType = menuSourceType;
            _layoutFormat = layoutFormat;
            _errorHandler = errorHandler;
            _messenger = messenger;
            _rootMenuLabel = rootMenuLabel;
            // rootMenu, menuSourceType and layoutFormat are stored without checks, so rootMenu may
            // be null.
            _rootMenu = rootMenu;
            _saveCancelServices = saveCancelServices;
            _nodeModelHandler = nodeModelHandler;
            _navigationItemPath = rootMenuNavigationItemPath;
        }
    }
}
