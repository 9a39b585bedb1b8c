/*
 * Placeholder navigation item with no content of its own. It registers under the
 * EmptyTreeViewModel messenger name, and its initialization completes at once with a successful
 * status.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using System.Threading.Tasks;

namespace Velledex.DeviceScreens.ViewModel.Navigation.ItemViewModels
{


    public class EmptyNavigationItemViewModel : NavigationItemViewModel, IEmptyNavigationItemViewModel
    {
        public EmptyNavigationItemViewModel(string label, string navigationItemPath, ILogger logger, IDeviceScreenErrorHandler errorHandler, IDeviceMessenger messenger, ISaveCancelServices saveCancelServices, INodeModelHandler nodeModelHandler, INavigationMenuItemListBuilder navigationMenuItemListBuilder, string help)
            : base(label, navigationItemPath, logger, errorHandler, messenger, saveCancelServices, nodeModelHandler, navigationMenuItemListBuilder, help)
        { }


        protected override MessengerName GetMessengerMemberName() => MessengerName.EmptyTreeViewModel;

        public override Task<Status> InitializeItemsAsync()
        {
            // Returns an already-completed task, so callers awaiting it continue synchronously.
            // The status has a null source and a true flag.
            return System.Threading.Tasks.Task.FromResult(new Status(null, StatusType.Success, true));
        }

    }
}
