/*
 * Factory for the top-level navigation item view models of a device screen. Every Create method
 * returns an INavigationItemViewModel and takes the error handler, messenger, save/cancel
 * services, display-area factory and an isExpanded flag, plus a node model handler. The
 * label-based compare methods take an ICompareNodeModelHandler in its place. Most methods come in
 * pairs: a plain variant with an IRendererBehavior and a Compare variant with an
 * ICompareRendererBehavior, and every Compare variant also takes a Protocol. The two bulk-edit
 * methods take no behavior at all. The item is given either as a menu item object or as a label
 * with a DeviceMenu and a root menu specifier.
 */
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface IMainRootNavigationItemViewModelFactory
    {
        /// <summary>
        /// Factory for single navigation item view models, which are built from an
        /// INavigationItemVmCreationSpecifier.
        /// </summary>
        INavigationItemViewModelFactory NavigationItemViewModelFactory { get; }

        /// <summary>
        /// Has a setter, so the provider can be assigned or replaced after the factory exists, and
        /// no Create method takes it as a parameter.
        /// </summary>
        IBlockNavigationItemViewModelListProvider BlockNavigationItemViewModelListProvider { get; set; }

        /// <summary>
        /// Builds the view model for a device top-level menu item with the non-compare renderer
        /// behavior and no Protocol.
        /// </summary>
        INavigationItemViewModel CreateTopLevelMenuViewModel(
            IDeviceTopLevelMenuItem topLevelMenuItem,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            bool isExpanded,
            ISaveCancelServices saveCancelServices,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler nodeModelHandler,
            IRendererBehavior rendererBehavior);

        /// <summary>
        /// Compare counterpart of CreateTopLevelMenuViewModel, taking the same device item type
        /// plus the device Protocol and an ICompareRendererBehavior.
        /// </summary>
        INavigationItemViewModel CreateCompareTopLevelMenuViewModel(
            IDeviceTopLevelMenuItem topLevelMenuItem,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            Protocol deviceProtocol,
            bool isExpanded,
            ISaveCancelServices saveCancelServices,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler nodeModelHandler,
            ICompareRendererBehavior compareRendererBehavior);

        /// <summary>
        /// Takes the base ITopLevelMenuItem instead of the device or block item types and has no
        /// compare counterpart.
        /// </summary>
        INavigationItemViewModel CreateEmptyTopLeveItemViewModel(
            ITopLevelMenuItem topLevelMenuItem,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            bool isExpanded,
            ISaveCancelServices saveCancelServices,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler nodeModelHandler,
            IRendererBehavior rendererBehavior);

        /// <summary>
        /// Label-based variant that describes the item by label, DeviceMenu, root menu specifier
        /// and help text instead of a menu item object. It also takes the root menu builder and an
        /// isHighLatency flag beside isExpanded.
        /// </summary>
        INavigationItemViewModel CreateTopLevelBasedViewModel(string label,
            DeviceMenu deviceMenu,
            IRootNavigationMenuSpecifier rootNavigationMenuSpecifier,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            ISaveCancelServices saveCancelServices,
            bool isExpanded,
            bool isHighLatency,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler nodeModelHandler,
            INodeViewConfigureRootMenuBuilder nodeViewConfigureRootMenuBuilder,
            string help,
            IRendererBehavior rendererBehavior);

        /// <summary>
        /// Compare form of CreateTopLevelBasedViewModel, which adds the Protocol and takes
        /// ICompareNodeModelHandler and ICompareRendererBehavior in place of their plain types.
        /// </summary>
        INavigationItemViewModel CreateCompareTopLevelBasedViewModel(string label,
            DeviceMenu deviceMenu,
            IRootNavigationMenuSpecifier rootNavigationMenuSpecifier,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            ISaveCancelServices saveCancelServices,
            Protocol deviceProtocol,
            bool isExpanded,
            bool isHighLatency,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            ICompareNodeModelHandler compareNodeModelHandler,
            INodeViewConfigureRootMenuBuilder nodeViewConfigureRootMenuBuilder,
            string help,
            ICompareRendererBehavior compareRendererBehavior);

        /// <summary>
        /// Has exactly the parameter list of CreateTopLevelBasedViewModel and is used for
        /// block-based items.
        /// </summary>
        INavigationItemViewModel CreateBlockBasedViewModel(string label,
            DeviceMenu deviceMenu,
            IRootNavigationMenuSpecifier rootNavigationMenuSpecifier,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            ISaveCancelServices saveCancelServices,
            bool isExpanded,
            bool isHighLatency,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler nodeModelHandler,
            INodeViewConfigureRootMenuBuilder nodeViewConfigureRootMenuBuilder,
            string help,
            IRendererBehavior rendererBehavior);

        /// <summary>
        /// Compare form of CreateBlockBasedViewModel, with the same substitutions that
        /// CreateCompareTopLevelBasedViewModel makes.
        /// </summary>
        INavigationItemViewModel CreateCompareBlockBasedViewModel(string label,
            DeviceMenu deviceMenu,
            IRootNavigationMenuSpecifier rootNavigationMenuSpecifier,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            ISaveCancelServices saveCancelServices,
            Protocol deviceProtocol,
            bool isExpanded,
            bool isHighLatency,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            ICompareNodeModelHandler compareNodeModelHandler,
            INodeViewConfigureRootMenuBuilder nodeViewConfigureRootMenuBuilder,
            string help,
            ICompareRendererBehavior compareRendererBehavior);

        /// <summary>
        /// Takes an IBlockTopLevelMenuItem and, unlike CreateTopLevelMenuViewModel, also takes the
        /// device Protocol even though it is not a compare variant.
        /// </summary>
        INavigationItemViewModel CreateBlockTopLevelMenuViewModel(
            IBlockTopLevelMenuItem topLevelMenuItem,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            Protocol deviceProtocol,
            bool isExpanded,
            ISaveCancelServices saveCancelServices,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler nodeModelHandler,
            IRendererBehavior rendererBehavior);

        /// <summary>
        /// Compare form of CreateBlockTopLevelMenuViewModel with identical parameters except
        /// ICompareRendererBehavior, while the node model handler stays a plain INodeModelHandler.
        /// </summary>
        INavigationItemViewModel CreateCompareBlockTopLevelMenuViewModel(
            IBlockTopLevelMenuItem topLevelMenuItem,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            Protocol deviceProtocol,
            bool isExpanded,
            ISaveCancelServices saveCancelServices,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler nodeModelHandler,
            ICompareRendererBehavior compareRendererBehavior);

        /// <summary>
        /// Bulk-edit variants take no renderer behavior, and this one alone also takes an
        /// IParameterModelListProvider.
        /// </summary>
        INavigationItemViewModel CreateBulkEditTopLevelMenuViewModel(
            IDeviceTopLevelMenuItem topLevelMenuItem,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            bool isExpanded,
            IParameterModelListProvider parameterModelListProvider,
            ISaveCancelServices saveCancelServices,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler nodeModelHandler);

        /// <summary>
        /// Block bulk-edit variant that, unlike CreateBulkEditTopLevelMenuViewModel, takes no
        /// parameter model list provider.
        /// </summary>
        INavigationItemViewModel CreateBulkEditBlockTopLevelMenuViewModel(
            IBlockTopLevelMenuItem topLevelMenuItem,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            bool isExpanded,
            ISaveCancelServices saveCancelServices,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler nodeModelHandler);
    }
}
