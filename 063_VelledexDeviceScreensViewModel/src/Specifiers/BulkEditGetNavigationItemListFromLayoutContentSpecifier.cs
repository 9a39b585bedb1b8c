/*
 * Carries the inputs for building a navigation item list from layout content in bulk edit. On top
 * of everything the layout-content base specifier holds, it adds a parameter model list provider,
 * a browse path and a UID node. All values are set once in the constructor into readonly fields
 * and read back through getters, so an instance does not change after construction.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.Specifiers
{
    public class
        BulkEditGetNavigationItemListFromLayoutContentSpecifier : GetNavigationItemListFromLayoutContentSpecifier
    {
        private readonly IParameterModelListProvider _parameterModelListProvider;
        private readonly string _browsePath;
        private readonly IUidBase _uidNode;

        public IParameterModelListProvider ParameterModelListProvider { get { return _parameterModelListProvider; } }
        public string BrowsePath { get { return _browsePath; } }
        public IUidBase UidNode { get { return _uidNode; } }

        public BulkEditGetNavigationItemListFromLayoutContentSpecifier(
            IParameterModelListProvider parameterModelListProvider,
            IUidLayoutContent layoutContent,
            MenuSourceType menuSourceType,
            LayoutFormat layoutFormat,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            string rootMenuLabel,
            string rootMenuNavigationItemPath,
            DeviceMenu rootMenu,
            ISaveCancelServices saveCancelServices,
            INodeModelHandler nodeModelHandler,
            string browsePath,
            IUidBase uidNode) :
                base(layoutContent,
                     menuSourceType,
                     layoutFormat,
                     errorHandler,
                     messenger,
                     rootMenuLabel,
                     rootMenuNavigationItemPath,
                     rootMenu,
                     saveCancelServices,
                     nodeModelHandler)
        {
            // The base constructor has already run its own checks. A null layoutContent,
            // errorHandler, messenger, saveCancelServices or nodeModelHandler, or a null or empty
            // rootMenuLabel, throws there before this provider check is reached.
            if (parameterModelListProvider == null) throw new ArgumentNullException("parameterModelListProvider");
            // browsePath and uidNode are stored as given, with no check, so either may be null.
            _browsePath = browsePath;
            _parameterModelListProvider = parameterModelListProvider;
            _uidNode = uidNode;
        }
    }
}
