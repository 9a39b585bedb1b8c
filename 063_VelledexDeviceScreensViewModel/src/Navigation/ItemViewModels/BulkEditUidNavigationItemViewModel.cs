/*
 * Extends the UID navigation item with two extra dependencies, a UID specifier and a parameter
 * model list provider, which getters expose through the bulk-edit layout interface. All other
 * constructor arguments pass straight to the base class. On refresh, the item sends itself to the
 * device messenger as a set-menu message, then publishes a navigation-selection-changed event, but
 * only while it is selected and selectable and a messenger exists.
 */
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
    public class BulkEditUidNavigationItemViewModel : UidNavigationItemViewModel, IBulkEditRendererLayout
    {
        private readonly IUidSpecifier uidSpecifier;
        private readonly IParameterModelListProvider parameterModelListProvider;

        public BulkEditUidNavigationItemViewModel(IUidSpecifier uidSpecifier,
        IParameterModelListProvider parameterModelListProvider,
        string label, string navigationItemPath, IUidLayout uidLayout,
        IUidItemListProvider uidItemListProvider,
        INavigationItemViewModelFactory navigationItemViewModelFactory,
        LayoutFormat layoutFormat, ILogger logger,
        IDeviceScreenErrorHandler errorHandler,
        IDeviceMessenger messenger, string rootMenuLabel, DeviceMenu menu,
            ISaveCancelServices saveCancelServices, INodeModelHandler nodeModelHandler, 
            INavigationMenuItemListBuilder navigationMenuItemListBuilder,
            string help, NodeId nodeId,
            IEventAggregator eventAggregator) : base(label, navigationItemPath, uidLayout,
            uidItemListProvider,
            navigationItemViewModelFactory,
            layoutFormat, logger,
            errorHandler, messenger,
            rootMenuLabel, menu,
            saveCancelServices, nodeModelHandler,
            navigationMenuItemListBuilder,
            help,
            nodeId,
            eventAggregator)
        {
            // These null checks run only after the base constructor has finished, because the base
            // call comes first; a null for either dependency throws ArgumentNullException naming
            // it.
            if (uidSpecifier == null)
            {
                throw new ArgumentNullException("uidSpecifier");
            }

            if (parameterModelListProvider == null)
            {
                throw new ArgumentNullException("parameterModelListProvider");
            }

            this.uidSpecifier = uidSpecifier;
            this.parameterModelListProvider = parameterModelListProvider;
        }

        /// <summary>
        /// Returns the instance given to the constructor, so it is never null.
        /// </summary>
        public IParameterModelListProvider GetParameterListProvider()
        {
            return this.parameterModelListProvider;
        }

        public IUidSpecifier GetUidSpecifier()
        {
            return this.uidSpecifier;
        }

        protected override async Task SendRefreshRendererAsync()
        {
            // If any of the three conditions fails, the method completes without sending or
            // publishing anything.
            if (this.IsSelected && this.CanBeSelected && this.Messenger != null)
            {
                // The publish below waits for this send to finish, so handlers of the selection
                // event run only after this item has been sent.
                await Messenger.Send(MessengerName.Device, MessageType.SetMenu, this);

                this.EventAggregator.GetEvent<NavigationSelectionChangedEvent>().Publish(RootMenuType);
            }
        }
    }
}
