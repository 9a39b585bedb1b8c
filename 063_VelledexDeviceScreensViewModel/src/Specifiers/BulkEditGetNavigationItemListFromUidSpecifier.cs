/*
 * Adds a parameter model list provider to the UID specifier for bulk edit, forwarding the
 * remaining ten arguments unchanged to the base constructor. The provider is stored once in a
 * readonly field and read through a getter.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.Specifiers
{
    public class BulkEditGetNavigationItemListFromUidSpecifier : GetNavigationItemListFromUidSpecifier
    {
        /// <summary>
        /// Required: the constructor rejects null, so ParameterModelListProvider never returns null
        /// on a constructed instance.
        /// </summary>
        private readonly IParameterModelListProvider _parameterModelListProvider;

        public IParameterModelListProvider ParameterModelListProvider
        {
            get { return _parameterModelListProvider; }
        }

        public BulkEditGetNavigationItemListFromUidSpecifier(
            IParameterModelListProvider parameterModelListProvider,
            IUid uid,
            MenuSourceType menuSourceType,
            LayoutFormat layoutFormat,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            string rootMenuLabel,
            string navigationItemPath,
            DeviceMenu rootMenu,
            ISaveCancelServices saveCancelServices,
            INodeModelHandler nodeModelHandler)
            : base(uid,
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
            // Only the provider is checked here; a null provider throws ArgumentNullException
            // after the base constructor has already completed.
            if (parameterModelListProvider == null) throw new ArgumentNullException("parameterModelListProvider");
            _parameterModelListProvider = parameterModelListProvider;
        }
    }
}
