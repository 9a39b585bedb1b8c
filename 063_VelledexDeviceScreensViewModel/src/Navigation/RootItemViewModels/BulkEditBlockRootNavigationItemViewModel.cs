/*
 * Builds the bulk-edit root by handing its base class a lazily built child collection instead of a
 * ready list. The nested BlockItems first stores the display-related services as properties. On
 * the first enumeration it asks the block list provider to create the items, passing itself as the
 * build specifier together with the block menu information, root label, path, menu and save-cancel
 * services. The result is kept in a List, so later enumerations reuse the same item instances and
 * the provider runs at most once per root.
 */
namespace Velledex.DeviceScreens.ViewModel.Navigation.RootItemViewModels
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.DeviceScreens.Common.Interfaces;
    using Velledex.DeviceScreens.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    /// <summary>
    /// Root menu of an FF device's configure-for-bulk-transfer menu: one bulk-edit item per block, built by the block
    /// navigation item list provider from the device's block menu information when the root first reads its children.
    /// </summary>
    public class BulkEditBlockRootNavigationItemViewModel : BlockRootNavigationItemViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BulkEditBlockRootNavigationItemViewModel"/> class.
        /// </summary>
        public BulkEditBlockRootNavigationItemViewModel(
            string label,
            string navigationItemPath,
            IEnumerable<IBlockMenuInformation> blockMenuInformationList,
            INavigationItemViewModelFactory navigationItemViewModelFactory,
            INavigationMenuItemListBuilder navigationMenuItemListBuilder,
            IBlockNavigationItemViewModelListProvider blockNavigationItemViewModelListProvider,
            MenuSourceType menuSourceType,
            LayoutFormat layoutFormat,
            DeviceMenu menu,
            ILogger logger,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            bool isExpanded,
            ISaveCancelServices saveCancelServices,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler nodeModelHandler,
            INodeViewConfigureRootMenuBuilder nodeViewConfigureRootMenuBuilder,
            string help,
            IRendererBehavior rendererBehavior)
            : base(label, navigationItemPath, layoutFormat, rendererBehavior, menuSourceType, menu,
                  new BlockItems(blockNavigationItemViewModelListProvider, blockMenuInformationList, label, navigationItemPath, menu, saveCancelServices,
                      layoutFormat, menuSourceType, messenger, errorHandler, displayAreaViewModelFactory, nodeModelHandler),
                  navigationMenuItemListBuilder, navigationItemViewModelFactory, logger, errorHandler, messenger, isExpanded, saveCancelServices,
                  displayAreaViewModelFactory, nodeModelHandler, nodeViewConfigureRootMenuBuilder, help)
        {
        }

        /// <summary>
        /// The block items, built once by the list provider on the first read; it is also the build specifier the provider reads.
        /// </summary>
        private sealed class BlockItems : IEnumerable<INavigationItemViewModel>, IBuildMenuListSpecifier
        {
            /// <summary>
            /// Lazy built from a delegate uses ExecutionAndPublication mode, so concurrent first
            /// reads still build the list once. An exception from the provider is cached and
            /// rethrown on every later read.
            /// </summary>
            private readonly Lazy<List<INavigationItemViewModel>> items;

            public BlockItems(IBlockNavigationItemViewModelListProvider provider, IEnumerable<IBlockMenuInformation> blockMenuInformationList, string rootMenuLabel,
                string navigationItemPath, DeviceMenu menu, ISaveCancelServices saveCancelServices, LayoutFormat layoutFormat, MenuSourceType menuSourceType,
                IDeviceMessenger messenger, IDeviceScreenErrorHandler errorHandler, IDisplayAreaViewModelFactory displayAreaViewModelFactory, INodeModelHandler nodeModelHandler)
            {
                this.LayoutFormat = layoutFormat;
                this.MenuSourceType = menuSourceType;
                this.Messenger = messenger;
                this.ErrorHandler = errorHandler;
                this.DisplayAreaViewModelFactory = displayAreaViewModelFactory;
                this.DeviceNodeModelHandler = nodeModelHandler;
                // The lambda captures this and runs only on the first GetEnumerator call, after
                // the constructor has set every property the provider may read. ToList stops the
                // provider's sequence from being enumerated again.
                this.items = new Lazy<List<INavigationItemViewModel>>(() =>
                    provider.CreateNavigationItemList(this, blockMenuInformationList, rootMenuLabel, navigationItemPath, menu, saveCancelServices).ToList());
            }

            public LayoutFormat LayoutFormat { get; }

            public MenuSourceType MenuSourceType { get; }

            /// <summary>
            /// Always default(Page), whatever menu is passed in.
            /// </summary>
            public Page SelectedRootMenuOnStartup => default(Page);

            public IDeviceMessenger Messenger { get; }

            public IDeviceScreenErrorHandler ErrorHandler { get; }

            public IDisplayAreaViewModelFactory DisplayAreaViewModelFactory { get; }

            public INodeModelHandler DeviceNodeModelHandler { get; }

            /// <summary>
            /// Always null: this specifier supplies only the device node handler, never a compare
            /// handler.
            /// </summary>
            public ICompareNodeModelHandler CompareNodeModelHandler => null;

            /// <summary>
            /// Reading Value here triggers the one-time build, so the provider is called on the
            /// base class's first enumeration of the children.
            /// </summary>
            public IEnumerator<INavigationItemViewModel> GetEnumerator() => this.items.Value.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
        }
    }
}
