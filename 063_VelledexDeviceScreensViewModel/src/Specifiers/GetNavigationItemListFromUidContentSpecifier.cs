/*
 * Holds the fixed inputs for building a navigation item list from a UID layout rather than layout
 * content, with the same shape as the layout-content specifier: a layout, menu source type, layout
 * format, error handler, messenger, root menu label, path and menu, save/cancel services and node
 * model handler. The constructor validates its required reference arguments, then stores every
 * argument in a readonly field read back through a getter, so an instance is unchanged after
 * construction.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.Specifiers
{
    public class GetNavigationItemListFromUidContentSpecifier :
        IGetNavigationItemListFromUidContentSpecifier,
        IGetNavigationItemListSpecifier
    {
        private readonly IDeviceScreenErrorHandler _errorHandler;
        private readonly string _navigationItemPath;
        /// <summary>
        /// Exposed as UidBase even though its type is IUidLayout; the constructor rejects null, so
        /// UidBase is never null on a built instance.
        /// </summary>
        private readonly IUidLayout _uidBase;
        private readonly MenuSourceType _menuSourceType;
        private readonly LayoutFormat _layoutFormat;
        private readonly IDeviceMessenger _messenger;
        private readonly string _rootMenuLabel;
        private readonly DeviceMenu _rootMenu;
        private readonly ISaveCancelServices _saveCancelServices;
        private readonly INodeModelHandler _nodeModelHandler;

        public string NavigationItemPath { get { return _navigationItemPath; } }
        public IUidLayout UidBase { get { return _uidBase; } }
        public MenuSourceType MenuSourceType { get { return _menuSourceType; } }
        public LayoutFormat LayoutFormat { get { return _layoutFormat; } }
        public IDeviceScreenErrorHandler ErrorHandler { get { return _errorHandler; } }
        public IDeviceMessenger Messenger { get { return _messenger; } }
        public string RootMenuLabel { get { return _rootMenuLabel; } }
        public DeviceMenu RootMenu { get { return _rootMenu; } }
        public ISaveCancelServices SaveCancelServices { get { return _saveCancelServices; } }
        public INodeModelHandler NodeModelHandler { get { return _nodeModelHandler; } }

        public GetNavigationItemListFromUidContentSpecifier(
            IUidLayout uidBase,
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
            // All checks run before any assignment, in this order. For example, with both uidBase
            // and messenger null, the uidBase exception is thrown and messenger is never examined.
            if (uidBase == null) throw new ArgumentNullException("uidBase");
            if (errorHandler == null) throw new ArgumentNullException("errorHandler");
            if (messenger == null) throw new ArgumentNullException("messenger");
            // Null and empty labels both throw ArgumentException, while whitespace-only labels are
            // accepted.
            if (string.IsNullOrEmpty(rootMenuLabel)) throw new ArgumentException("rootMenuLabel");
            if (saveCancelServices == null) throw new ArgumentNullException("saveCancelServices");
            if (nodeModelHandler == null) throw new ArgumentNullException("nodeModelHandler");
            _uidBase = uidBase;
            _menuSourceType = menuSourceType;
            _layoutFormat = layoutFormat;
            _errorHandler = errorHandler;
            _messenger = messenger;
            _rootMenuLabel = rootMenuLabel;
            _rootMenu = rootMenu;
            _saveCancelServices = saveCancelServices;
            _nodeModelHandler = nodeModelHandler;
            // The root menu path and rootMenu are stored without any check, so either may be null.
            _navigationItemPath = rootMenuNavigationItemPath;
        }
    }
}
