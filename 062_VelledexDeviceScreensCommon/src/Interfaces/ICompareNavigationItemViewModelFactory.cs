using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using System.Collections.Generic;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Interface to create a navigation item view model for configure menu
    /// </summary>
    public interface ICompareNavigationItemViewModelFactory
    {
        /// <summary>
        /// Create and return an instance of INavigationItemViewModel
        /// </summary>
        /// <param name="label">eds label</param>
        /// <param name="navigationItemPath">navigation Item Path</param>
        /// <param name="blockTypeIndexInfo">block Type Index describing function variants</param>
        /// <param name="uidLayoutCollection">IUidLayoutCollection</param>
        /// <param name="errorHandler">IDeviceScreenErrorHandler</param>
        /// <param name="messenger">IDeviceMessenger</param>
        /// <param name="saveCancelServices">ISaveCancelServices</param>
        /// <param name="nodeModelHandler">INodeModelHandler</param>
        /// <param name="help">Help</param>
        INavigationItemViewModel CreateViewModel(string label,
                                                 string navigationItemPath,
                                                 string blockTypeIndexInfo,
                                                 IEnumerable<IUidLayout> uidLayoutCollection,
                                                 IDeviceScreenErrorHandler errorHandler,
                                                 IDeviceMessenger messenger,
                                                 ISaveCancelServices saveCancelServices,
                                                 INodeModelHandler nodeModelHandler,
                                                 string help);
    }
}
