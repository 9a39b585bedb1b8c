/*
 * Declares the contract for turning device description content into the navigation item view
 * models of a compare menu. It offers two entry points that differ only in their input, a
 * collection of IUid items or a collection of IUidLayout items. Both take the same path, menu
 * source type, error handler, messenger, save/cancel services and node model handler, and both
 * return a sequence of INavigationItemViewModel.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using System.Collections.Generic;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Interface to Get Menu item list for Configure menu
    /// </summary>
    public interface ICompareNavigationMenuItemListBuilder
    {
        /// <summary>
        /// Builds the items from raw IUid entries; the signature returns the sequence directly, not
        /// a Task, so callers do not await it.
        /// </summary>
        IEnumerable<INavigationItemViewModel> GetNavigationItemListFromUidAsync(string navigationItemPath,
                                                                                IEnumerable<IUid> uidCollection,
                                                                                MenuSourceType menuSourceType,
                                                                                IDeviceScreenErrorHandler errorHandler,
                                                                                IDeviceMessenger messenger,
                                                                                ISaveCancelServices saveCancelServices,
                                                                                INodeModelHandler nodeModelHandler);

        /// <summary>
        /// Same inputs as the method above except that items come from IUidLayout entries.
        /// </summary>
        IEnumerable<INavigationItemViewModel> GetNavigationItemListFromUidContent(string navigationItemPath,
                                                                                IEnumerable<IUidLayout> uidLayoutCollection,
                                                                                MenuSourceType menuSourceType,
                                                                                IDeviceScreenErrorHandler errorHandler,
                                                                                IDeviceMessenger messenger,
                                                                                ISaveCancelServices saveCancelServices,
                                                                                INodeModelHandler nodeModelHandler);
    }
}
