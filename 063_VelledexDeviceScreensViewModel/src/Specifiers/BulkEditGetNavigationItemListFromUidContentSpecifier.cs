/*
 * Extends the UID-content specifier with a parameter model list provider for bulk edit, passing
 * every other argument unchanged to the base constructor, which validates and stores them. The
 * provider is kept in a readonly field and exposed through a getter, so it is fixed for the life
 * of the instance.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.Specifiers
{
    public class
        BulkEditGetNavigationItemListFromUidContentSpecifier : GetNavigationItemListFromUidContentSpecifier
    {
        private readonly IParameterModelListProvider _parameterModelListProvider;

        public IParameterModelListProvider ParameterModelListProvider
        {
            get { return _parameterModelListProvider; }
        }

        public BulkEditGetNavigationItemListFromUidContentSpecifier(
            IParameterModelListProvider parameterModelListProvider,
            IUidLayout uidBase,
            MenuSourceType menuSourceType,
            LayoutFormat layoutFormat,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            string rootMenuLabel,
            string navigationItemPath,
            DeviceMenu rootMenu,
            ISaveCancelServices saveCancelServices,
            INodeModelHandler nodeModelHandler)
            : base(uidBase,
                   menuSourceType,
                   layoutFormat,
                   errorHandler,
                   messenger,
                   rootMenuLabel,
                   navigationItemPath,
                   rootMenu,
                   saveCancelServices,
                   nodeModelHandler)
        {
            // Runs after the base checks, so when several arguments are bad, the base exception
            // for uidBase, errorHandler, messenger, rootMenuLabel, saveCancelServices or
            // nodeModelHandler is the one raised.
            if (parameterModelListProvider == null) throw new ArgumentNullException("parameterModelListProvider");
            _parameterModelListProvider = parameterModelListProvider;
        }
    }
}
