/*
 * Provides the bulk-edit navigation item that sits under the UID root, passing a bulk-edit
 * renderer behavior to the base where the block item passes a general one. The parameter provider
 * given at construction is kept and returned unchanged. The UID specifier is built on demand from
 * the Uid held by the base class. Messages use the BulkEdit messenger name, and the item is marked
 * as not being a main menu.
 */
using System.Threading.Tasks;

using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;

using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.Navigation.RootItemViewModels;
using Velledex.DeviceScreens.ViewModel.Specifiers;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.Navigation.ItemViewModels
{
    /// <summary>
    /// Unlike the block item, CanBeSelected is left as the base sets it.
    /// </summary>
    public class BulkEditBlockNavigationItemViewModel : UidRootNavigationItemViewModel, IBulkEditRendererLayout
    {
        private readonly IParameterModelListProvider m_ParameterModelListProvider;
        
        /// <summary>
        /// bulkEditRendererBehavior fills the base's renderer-behavior parameter. Because the base
        /// constructor runs before the body, a null provider is rejected only after the base has
        /// already initialised with the other arguments.
        /// </summary>
        public BulkEditBlockNavigationItemViewModel(string label,
                                                    string navigationItemPath,
                                                    ITopLevelFunctionalGroup topLevelFunctionalGroup,
                                                    IParameterModelListProvider parameterModelProvider,
                                                    INavigationMenuItemListBuilder navigationMenuItemListBuilder,
                                                    INavigationItemViewModelFactory navigationItemViewModelFactory,
                                                    MenuSourceType menuSourceType,
                                                    LayoutFormat layoutFormat,
                                                    ILogger logger,
                                                    IDeviceScreenErrorHandler errorHandler,
                                                    IDeviceMessenger messenger,
                                                    bool isExpanded,
                                                    DeviceMenu menu,
                                                    ISaveCancelServices saveCancelServices,
                                                    IDisplayAreaViewModelFactory displayAreaViewModelFactory,
                                                    INodeModelHandler nodeModelHandler,
                                                    string help,
                                                    IBulkEditRendererBehavior bulkEditRendererBehavior,
                                                    IEventAggregator eventAggregator) : base(label,
                                                                                             navigationItemPath,
                                                                                             topLevelFunctionalGroup,
                                                                                             layoutFormat,
                                                                                             bulkEditRendererBehavior,
                                                                                             menuSourceType,
                                                                                             navigationMenuItemListBuilder,
                                                                                             navigationItemViewModelFactory,
                                                                                             logger,
                                                                                             errorHandler,
                                                                                             messenger,
                                                                                             isExpanded,
                                                                                             menu,
                                                                                             saveCancelServices,
                                                                                             displayAreaViewModelFactory,
                                                                                             nodeModelHandler,
                                                                                             help,
                                                                                             eventAggregator)
        {

            if (parameterModelProvider == null)
            {
                // ArgumentNullException is fully qualified because this file has no using
                // directive for System.
                throw new System.ArgumentNullException(nameof(parameterModelProvider));
            }

            m_ParameterModelListProvider = parameterModelProvider;
            // Only IsMainMenu is overridden here, after base construction.
            this.IsMainMenu = false;
        }

        /// <summary>
        /// Uses the same BulkEdit name as the non-root bulk-edit item, so both kinds of bulk-edit
        /// item address one messenger member.
        /// </summary>
        protected override MessengerName GetMessengerMemberName()
        {
            return MessengerName.BulkEdit;
        }

        public IParameterModelListProvider GetParameterListProvider()
        {
            return m_ParameterModelListProvider;
        }

        public IUidSpecifier GetUidSpecifier()
        {
            // A new UidNodeSpecifier is created on every call from the Uid at that moment, so two
            // calls give two distinct objects.
            return new UidNodeSpecifier(this.Uid);
        }
    }
}
