/*
 * Provides a bulk-edit navigation entry built on the plain NavigationItemViewModel rather than the
 * UID root, and keeps a UID specifier and a parameter provider supplied by the caller. It hands
 * both to the bulk-edit renderer and also serves as a parameter provider itself, caching the
 * provider's list once that list is non-empty. When selected, it refreshes the renderer and then
 * announces itself on the menu channel as the new navigation context. Each instance gets its own
 * random GUID at construction, exposed as NavigationMenuGuid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;

using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;

using Velledex.DeviceScreens.Interfaces;

using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.Navigation.ItemViewModels
{
    public class
        BulkEditBlockNavigationItem : NavigationItemViewModel, IBulkEditRendererLayout, IParameterModelListProvider
    {
        private readonly IParameterModelListProvider m_ParameterModelListProvider;

        private readonly IUidSpecifier m_UidSpecifier;

        /// <summary>
        /// Cache for GetAllParameters. It is null until the first call and is reloaded whenever it
        /// is null or empty.
        /// </summary>
        private IEnumerable<IParameter> m_CurrentParameterCollection;

        private readonly Guid m_NavigationRootItemGuid;

        private bool m_IsUnimplementedView;

        private DeviceMenu m_RootMenuType;

        public BulkEditBlockNavigationItem(IUidSpecifier uidSpecifier,
                                           IParameterModelListProvider parameterModelListProvider,
                                           string label,
                                           string navigationItemPath,
                                           ILogger logger,
                                           IDeviceScreenErrorHandler deviceScreenErrorHandler,
                                           IDeviceMessenger messenger,
                                           ISaveCancelServices saveCancelServices,
                                           INodeModelHandler nodeModelHandler,
                                           INavigationMenuItemListBuilder navigationMenuItemListBuilder,
                                           string help
        ) : base(label,
                 navigationItemPath,
                 logger,
                 deviceScreenErrorHandler,
                 messenger,
                 saveCancelServices,
                 nodeModelHandler,
                 navigationMenuItemListBuilder,
                 help
        )
        {
            // Rejecting null here means GetUidSpecifier and GetParameterListProvider never hand
            // out null.
            if (uidSpecifier == null)
            {
                throw new ArgumentNullException(nameof(uidSpecifier));
            }

            if (parameterModelListProvider == null)
            {
                throw new ArgumentNullException(nameof(parameterModelListProvider));
            }

            this.CanBeSelected = true;
            this.IsUnimplementedView = false;
            // A fresh random GUID is made per instance, so two items with the same label and path
            // still have different NavigationMenuGuid values.
            m_NavigationRootItemGuid = Guid.NewGuid();
            m_UidSpecifier = uidSpecifier;
            m_ParameterModelListProvider = parameterModelListProvider;
        }

        public LayoutFormat GetMenuLayoutFormat()
        {
            return LayoutFormat.Menu;
        }

        public IParameterModelListProvider GetParameterListProvider()
        {
            return m_ParameterModelListProvider;
        }

        public IUidSpecifier GetUidSpecifier()
        {
            return m_UidSpecifier;
        }

        public bool IsUnimplementedView
        {
            get
            {
                return m_IsUnimplementedView;
            }
            private set
            {
                m_IsUnimplementedView = value;
            }
        }

        public DeviceMenu RootMenuType
        {
            get
            {
                return m_RootMenuType;
            }
            private set
            {
                m_RootMenuType = value;
            }
        }

        public Guid NavigationMenuGuid => m_NavigationRootItemGuid;

        protected override async Task SendRefreshRendererAsync()
        {
            // Refresh happens only when the item is selected, selectable and has a messenger. The
            // base refresh is awaited first, so the renderer is updated before the menu channel
            // hears that this item is the new navigation context.
            if (this.IsSelected && this.CanBeSelected && (this.Messenger != null))
            {
                await base.SendRefreshRendererAsync();
                
                await
                    this.Messenger.Send(MessengerName.Menu, MessageType.NewNavigationContextSelected, this);
            }
        }

        protected override MessengerName GetMessengerMemberName()
        {
            return MessengerName.BulkEdit;
        }

        public IEnumerable<IParameter> GetAllParameters()
        {
            // The provider is queried again when nothing is cached or the cached sequence is
            // empty. For example, if the first call returns an empty list, the second call asks
            // the provider again. Once a call returns three parameters, later calls get that
            // cached list. Any() starts enumerating the cached sequence, so a lazy sequence is
            // partly evaluated on each call.
            if (m_CurrentParameterCollection?.Any() != true)
            {
                this.m_CurrentParameterCollection = m_ParameterModelListProvider.GetAllParameters();
            }

            return this.m_CurrentParameterCollection;
        }

        public override Task<Status> InitializeItemsAsync()
        {
            // Completes at once with a successful status and builds no child items.
            return Task.FromResult(new Status(null, StatusType.Successful, true));
        }

        public IUidBase GetUidNode()
        {
            // Returns null for this item type, so callers of GetUidNode must handle a missing
            // node.
            return null;
        }
    }
}
