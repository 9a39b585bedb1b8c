// Left out of the build (see the project file): another version of the item initialization, called in place of
// UidNavigationItemViewModel.InitializeItemsAsync; moved here from BulkEditUidNavigationItemViewModel.cs unchanged.
using System;
using System.Threading.Tasks;

using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.Events;

using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;

using Velledex.DeviceModel.Core;

using Velledex.DeviceUI.UidRenderer.Interfaces;

using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.Navigation.ItemViewModels
{
    public partial class BulkEditUidNavigationItemViewModel
    {
        public override async Task<Status> InitializeItemsAsync()
        {
            return await InitializeItemsAsyncUnified();
        }

        private async Task<Status> InitializeItemsAsyncUnified()
        {
            // One status object goes into every child's creation data, and it is this object, not
            // the factory's per-child result, that decides the receive command and the return
            // value.
            var status = new Status(StatusType.Success);

            foreach (INavigationItemViewModel itemViewModel in this.ChildItems)
            {
                // Messenger is cast with as, so a messenger of any other type reaches the factory
                // as null.
                NavigationItemCreationData data = new NavigationItemCreationData()
                {
                    Menu = this.Menu,
                    RootMenuLabel = this.rootMenuLabel,
                    ParentPath = this.NavigationItemPath,
                    Messenger = this.Messenger as DeviceMessenger,
                    Parent = this,
                    Status = status,
                    Label = itemViewModel.Label,
                    UidName = itemViewModel.UidChild.ItemName,
                    NodeId = this.NodeId
                };

                // The child's self link name goes to the factory with the creation data, and the
                // result carries a status for this child.
                var t = await navigationItemViewModelFactory.CreateViewModelAsync(itemViewModel.UidChild.Links.SelfName,
                            data, this.logger);

                // A null result status counts as no error, and the first error result stops the
                // loop, so later children are not created.
                if (t.status != null)
                {
                    if (t.status.IsError)
                    {
                        break;
                    }
                }
            }

            // The receive command is set up only while the shared status is still a success;
            // otherwise the shared status is returned without it.
            if (status.IsSuccess)
            {
                this.InitializeReceiveCommand();
            }

            return status;
        }
    }
}
