/*
 * Builds the whole object graph behind the device screens and hands back a creator that produces
 * those screens. Bootstrap constructs messaging, error handling, navigation menu builders, node
 * selection, node model handlers and view model factories in dependency order, then registers
 * screen types, data sources and screen modes as factory lambdas. It keeps every built part in
 * fields so that Dispose can release the ones that hold resources. Bootstrap must run before
 * Dispose does anything useful, because Dispose finds nothing to release while the fields are
 * still null.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.Serialization.Interfaces;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Conventional.Client.Client.Models;
using Velledex.CCS.Conventional.Client.Client.Specifiers;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.DeviceModel.Core.DeviceModelServices;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceModel.Core.NavigationControlMenuBuilders;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Factory;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.Factories;
using Velledex.DeviceScreens.ViewModel.Navigation.ListBuilders;
using Velledex.DeviceScreens.ViewModel.Navigation.RootItemViewModels;
using Velledex.DeviceScreens.ViewModel.NavigationMenuProviders;
using Velledex.DeviceScreens.ViewModel.NodeModelHandler;
using Velledex.DeviceScreens.ViewModel.NodeSelection;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceScreens.Bootstrapping;

/// <summary>
/// Owns the device screen objects it builds: the creator returned by Bootstrap depends on them, so
/// Dispose should run only once no screen made through that creator is still in use.
/// </summary>
public class DeviceScreenBootstrapper : IDeviceScreenBootstrapper, IDisposable
{

    #region Private Members

    /// <summary>
    /// Maps each DeviceScreenMode to a screen constructor; Dispose releases it first.
    /// </summary>
    private DeviceScreenFactory _deviceScreenFactory;
    private SubWindowContentFactory _subWindowContentFactory;

    /// <summary>
    /// A single instance is passed to both registered screen modes.
    /// </summary>
    private IDeviceScreenViewModelFactory _deviceScreenViewModelFactory;
    private INodeModelHandlerFactory _nodeModelHandlerFactory;
    /// <summary>
    /// Holds the access control and view lambdas registered per ViewDataSource.
    /// </summary>
    private NodeModelFactory _nodeModelFactory;
    private DeviceModelAdministrator _deviceModelAdministrator;
    private INodeSelectionListProvider _nodeSelectionListProvider;
    private INodeSelectionViewModelFactory _nodeSelectionViewModelFactory;
    /// <summary>
    /// Created once per Bootstrap and passed to almost every part, so all screens and factories
    /// built here use the same messenger instance.
    /// </summary>
    private IDeviceMessenger _deviceMessenger;
    private IDeviceScreenErrorHandler _deviceScreenErrorHandler;
    private IDeviceScreenAccessServices _deviceScreenAccessServices;
    private IElectronicSignatureService _eSignatureService;
    private IUidItemListProvider _uidItemListProvider;
    private UidNavigationItemViewModelFactory _uidNavigationItemViewModelFactory;
    /// <summary>
    /// This builder and the one below are both NavigationMenuItemListBuilder instances; they differ
    /// only in the item view model factory each one was given.
    /// </summary>
    private INavigationMenuItemListBuilder _uidNavigationMenuItemListBuilder;
    private BulkEditUidNavigationItemViewModelFactory _bulkEditUidItemViewModelFactory;
    private INavigationMenuItemListBuilder _blockNavigationMenuListBuilder;
    private CompareUidNavigationItemViewModelFactory _compareUidNavigationItemViewModelFactory;
    private ICompareNavigationMenuItemListBuilder _compareItemListBuilder;
    private IMainRootNavigationItemViewModelFactory _mainRootUidItemViewModelFactory;
    private BulkEditBlockNavigationItemViewModelListProvider _bulkEditBlockNavigationItemViewModelListProvider;
    private INavigationRootMenuSorter _navigationRootMenuSorter;
    private INavigationControlMenuBuilderFactory _navigationControlMenuBuilderFactory;
    private INavigationControlViewModelFactory _navigationControlViewModelFactory;
    /// <summary>
    /// May be null, because Bootstrap stores whatever the caller passes without a default.
    /// </summary>
    private IDeviceScreenHostOptions _deviceScreenHostOptions;

    #endregion Private Members

    #region Public Methods
    /// <summary>
    /// Every argument except the last two is forwarded into constructors and is not checked for
    /// null here. The two optional arguments behave differently: a null e-signature service is
    /// replaced by a default, while null host options stay null.
    /// </summary>
    public IDeviceScreenCreator Bootstrap(
        ILogger logger,
        IModelFactory modelFactory,
        IUnsolicitedUiService unsolicitedUiService,
        IActivityManager activityManager,
        ISubscriptionActivityManager subscriptionActivityManager,
        IDataSerializationService dataSerializationService,
        INotificationService notificationService,
        INodeInformationProvider nodeInformationProvider,
        IDeviceAccessServices deviceAccessServices,
        IContainerDefaultLabelProvider containerDefaultLabelProvider,
        IModelContext modelContext,
        IDeviceTypeInfoProvider deviceTypeInfoProvider,
        IUipLauncherFactory uipLauncherFactory,
        IUipInformationProvider uipInformationProvider,
        IDeviceConnectionStatusServiceAdministrator deviceConnectionStatusAdministrator,
        IPrePostCommitActionService prePostCommitActionService,
        IEventAggregator eventAggregator,
        IElectronicSignatureService electronicSignatureService = null,
        IDeviceScreenHostOptions deviceScreenHostOptions = null)
    {
        // Built first because the error handler, navigation factories, view model factory and
        // screens all take this instance.
        _deviceMessenger = new DeviceMessenger();
        _deviceScreenErrorHandler = new DeviceScreenErrorHandler(logger, _deviceMessenger);
        // Wraps the caller's device access services so that its calls go through the screen error
        // handler built just above.
        _deviceScreenAccessServices = new DeviceScreenAccessServices(deviceAccessServices, _deviceScreenErrorHandler);
        // A null argument gets a DefaultESignatureService, so every later consumer always receives
        // a non-null service.
        _eSignatureService = electronicSignatureService ?? new DefaultESignatureService(logger);
        _deviceScreenHostOptions = deviceScreenHostOptions;

        // The navigation block below must keep this order, because each constructor takes objects
        // built on the lines before it.
        _uidItemListProvider = new UidItemListProvider(logger);
        _uidNavigationItemViewModelFactory = new UidNavigationItemViewModelFactory(_uidItemListProvider, logger, eventAggregator);
        _uidNavigationMenuItemListBuilder = new NavigationMenuItemListBuilder(_uidItemListProvider, _uidNavigationItemViewModelFactory, logger);
        _bulkEditUidItemViewModelFactory = new BulkEditUidNavigationItemViewModelFactory(_uidItemListProvider, _uidNavigationMenuItemListBuilder, logger, eventAggregator);
        // Uses the bulk-edit item factory, so this builder produces bulk-edit items while the
        // builder above produces plain UID items.
        _blockNavigationMenuListBuilder = new NavigationMenuItemListBuilder(_uidItemListProvider, _bulkEditUidItemViewModelFactory, logger);
        _compareUidNavigationItemViewModelFactory = new CompareUidNavigationItemViewModelFactory(_uidItemListProvider, _uidNavigationMenuItemListBuilder, logger, eventAggregator);
        _compareItemListBuilder = new CompareNavigationMenuItemListBuilder(_uidItemListProvider, _compareUidNavigationItemViewModelFactory, logger);
        // Takes both list builders, both item factories and the compare builder, so all of them
        // must exist before this line.
        _mainRootUidItemViewModelFactory = new MainRootNavigationItemViewModelFactory(_uidNavigationMenuItemListBuilder, _blockNavigationMenuListBuilder, _uidNavigationItemViewModelFactory, _compareItemListBuilder, _compareUidNavigationItemViewModelFactory, _uidItemListProvider, logger, eventAggregator);
        _bulkEditBlockNavigationItemViewModelListProvider = new BulkEditBlockNavigationItemViewModelListProvider(_bulkEditUidItemViewModelFactory, _compareUidNavigationItemViewModelFactory, logger);
        // The block list provider is passed in through a property rather than the constructor, so
        // the main root factory only holds it once this assignment has run.
        _mainRootUidItemViewModelFactory.BlockNavigationItemViewModelListProvider = _bulkEditBlockNavigationItemViewModelListProvider;
        _navigationRootMenuSorter = new NavigationRootMenuSorter(logger);
        // Receives the main root item factory and the root menu sorter, which ties the navigation
        // chain above into the menu builder factory.
        _navigationControlMenuBuilderFactory = new NavigationControlMenuBuilderFactory(logger, _deviceScreenErrorHandler, _deviceMessenger, _mainRootUidItemViewModelFactory, _navigationRootMenuSorter, deviceTypeInfoProvider);
        _navigationControlViewModelFactory = new NavigationControlViewModelFactory(logger, _deviceMessenger, _deviceScreenErrorHandler, deviceTypeInfoProvider);

        // Node selection depends only on caller services and the logger, so this pair could sit
        // anywhere after the messenger setup.
        _nodeSelectionListProvider = new NodeSelectionListProvider(nodeInformationProvider, logger);
        _nodeSelectionViewModelFactory = new NodeSelectionViewModelFactory(logger, _nodeSelectionListProvider, deviceConnectionStatusAdministrator, eventAggregator);

        _nodeModelFactory = new NodeModelFactory(logger);
        // The same administrator goes to the handler factory and to every registered handler
        // lambda, so they all share it.
        _deviceModelAdministrator = new DeviceModelAdministrator(logger, prePostCommitActionService, eventAggregator);
        // The factory receives many of the same services that each handler lambda below passes
        // again on its own.
        _nodeModelHandlerFactory = new NodeModelHandlerFactory(
            _nodeModelFactory,
            modelContext,
            logger,
            _deviceScreenErrorHandler,
            _deviceScreenAccessServices,
            containerDefaultLabelProvider,
            deviceTypeInfoProvider,
            _deviceModelAdministrator,
            deviceConnectionStatusAdministrator);

        //Register model handler
        _nodeModelHandlerFactory.RegisterNodeModelHandler(DeviceScreenType.Online, (d) => new DeviceNodeModelHandler(d, _nodeModelFactory, modelContext, logger, _deviceScreenErrorHandler, _deviceScreenAccessServices, containerDefaultLabelProvider, deviceTypeInfoProvider, _deviceModelAdministrator, deviceConnectionStatusAdministrator, eventAggregator));
        // Each lambda runs later, when a handler is requested for that screen type, and receives
        // its argument as d. It reads the bootstrapper's fields at that moment, not at
        // registration time. Only BulkEdit and OfflineHistoric get their own handler class; every
        // other type uses DeviceNodeModelHandler.
        _nodeModelHandlerFactory.RegisterNodeModelHandler(DeviceScreenType.BulkEdit, (d) => new BulkEditNodeModelHandler(d, _nodeModelFactory, modelContext, logger, _deviceScreenErrorHandler, _deviceScreenAccessServices, containerDefaultLabelProvider, deviceTypeInfoProvider, _deviceModelAdministrator, deviceConnectionStatusAdministrator, eventAggregator));
        _nodeModelHandlerFactory.RegisterNodeModelHandler(DeviceScreenType.Offline, (d) => new DeviceNodeModelHandler(d, _nodeModelFactory, modelContext, logger, _deviceScreenErrorHandler, _deviceScreenAccessServices, containerDefaultLabelProvider, deviceTypeInfoProvider, _deviceModelAdministrator, deviceConnectionStatusAdministrator, eventAggregator));
        _nodeModelHandlerFactory.RegisterNodeModelHandler(DeviceScreenType.Historic, (d) => new DeviceNodeModelHandler(d, _nodeModelFactory, modelContext, logger, _deviceScreenErrorHandler, _deviceScreenAccessServices, containerDefaultLabelProvider, deviceTypeInfoProvider, _deviceModelAdministrator, deviceConnectionStatusAdministrator, eventAggregator));
        _nodeModelHandlerFactory.RegisterNodeModelHandler(DeviceScreenType.Conventional, (d) => new DeviceNodeModelHandler(d, _nodeModelFactory, modelContext, logger, _deviceScreenErrorHandler, _deviceScreenAccessServices, containerDefaultLabelProvider, deviceTypeInfoProvider, _deviceModelAdministrator, deviceConnectionStatusAdministrator, eventAggregator));
        // Unlike the other handlers, HistoricNodeModelHandler is not given the connection status
        // administrator.
        _nodeModelHandlerFactory.RegisterNodeModelHandler(DeviceScreenType.OfflineHistoric, (d) => new HistoricNodeModelHandler(d, _nodeModelFactory, modelContext, logger, _deviceScreenErrorHandler, _deviceScreenAccessServices, containerDefaultLabelProvider, deviceTypeInfoProvider, _deviceModelAdministrator, eventAggregator));
        _nodeModelHandlerFactory.RegisterNodeModelHandler(DeviceScreenType.Template, (d) => new DeviceNodeModelHandler(d, _nodeModelFactory, modelContext, logger, _deviceScreenErrorHandler, _deviceScreenAccessServices, containerDefaultLabelProvider, deviceTypeInfoProvider, _deviceModelAdministrator, deviceConnectionStatusAdministrator, eventAggregator));
        _nodeModelHandlerFactory.RegisterNodeModelHandler(DeviceScreenType.OfflineTemplate, (d) => new DeviceNodeModelHandler(d, _nodeModelFactory, modelContext, logger, _deviceScreenErrorHandler, _deviceScreenAccessServices, containerDefaultLabelProvider, deviceTypeInfoProvider, _deviceModelAdministrator, deviceConnectionStatusAdministrator, eventAggregator));
        _nodeModelHandlerFactory.RegisterNodeModelHandler(DeviceScreenType.Compare, (d) => new DeviceNodeModelHandler(d, _nodeModelFactory, modelContext, logger, _deviceScreenErrorHandler, _deviceScreenAccessServices, containerDefaultLabelProvider, deviceTypeInfoProvider, _deviceModelAdministrator, deviceConnectionStatusAdministrator, eventAggregator));

        //Register model access controls and views
        _nodeModelFactory.RegisterAccessControl(ViewDataSource.Online, (systemId, modelContext) => modelFactory.Create<IAccessControl, DeviceSpecifier>(new DeviceSpecifier(systemId), modelContext));
        // In these lambdas the modelContext parameter hides the Bootstrap parameter of the same
        // name, so the context used is whichever one the caller supplies when the lambda runs.
        _nodeModelFactory.RegisterAccessControl(ViewDataSource.Historic, (systemId, modelContext) => modelFactory.Create<IAccessControl, HistoricSpecifier>(new HistoricSpecifier(systemId), modelContext));
        _nodeModelFactory.RegisterAccessControl(ViewDataSource.Template, (systemId, modelContext) => modelFactory.Create<IAccessControl, TemplateSpecifier>(new TemplateSpecifier(systemId), modelContext));
        _nodeModelFactory.RegisterAccessControl(ViewDataSource.OfflineTemplate, (systemId, modelContext) => modelFactory.Create<IAccessControl, TemplateSpecifier>(new TemplateSpecifier(systemId), modelContext));
        // Offline reuses DeviceSpecifier just as Online does, and OfflineTemplate reuses
        // TemplateSpecifier just as Template does, so each pair differs only in its ViewDataSource
        // key.
        _nodeModelFactory.RegisterAccessControl(ViewDataSource.Offline, (systemId, modelContext) => modelFactory.Create<IAccessControl, DeviceSpecifier>(new DeviceSpecifier(systemId), modelContext));
        _nodeModelFactory.RegisterAccessControl(ViewDataSource.ConventionalDevice, (systemId, modelContext) => modelFactory.Create<IAccessControl, ConventionalDeviceSpecifier>(new ConventionalDeviceSpecifier(systemId), modelContext));

        // Chooses the edit view interface only when editState equals EditModeState.Editing; every
        // other state gets the read-only view, for example a Template node not being edited
        // receives ITemplateView.
        _nodeModelFactory.RegisterView(ViewDataSource.Online, (editState, systemId, context) => editState == EditModeState.Editing ? modelFactory.Create<IOnlineDeviceEditView, DeviceSpecifier>(new DeviceSpecifier(systemId), context) : modelFactory.Create<IOnlineDeviceView, DeviceSpecifier>(new DeviceSpecifier(systemId), context));
        _nodeModelFactory.RegisterView(ViewDataSource.Historic, (editState, systemId, context) => editState == EditModeState.Editing ? modelFactory.Create<IHistoricEditView, HistoricSpecifier>(new HistoricSpecifier(systemId), context) : modelFactory.Create<IHistoricView, HistoricSpecifier>(new HistoricSpecifier(systemId), context));
        _nodeModelFactory.RegisterView(ViewDataSource.Template, (editState, systemId, context) => editState == EditModeState.Editing ? modelFactory.Create<ITemplateEditView, TemplateSpecifier>(new TemplateSpecifier(systemId), context) : modelFactory.Create<ITemplateView, TemplateSpecifier>(new TemplateSpecifier(systemId), context));
        // Registered identically to Template, so both data sources create the same view
        // interfaces.
        _nodeModelFactory.RegisterView(ViewDataSource.OfflineTemplate, (editState, systemId, context) => editState == EditModeState.Editing ? modelFactory.Create<ITemplateEditView, TemplateSpecifier>(new TemplateSpecifier(systemId), context) : modelFactory.Create<ITemplateView, TemplateSpecifier>(new TemplateSpecifier(systemId), context));
        _nodeModelFactory.RegisterView(ViewDataSource.Offline, (editState, systemId, context) => editState == EditModeState.Editing ? modelFactory.Create<IOfflineDeviceEditView, DeviceSpecifier>(new DeviceSpecifier(systemId), context) : modelFactory.Create<IOfflineDeviceView, DeviceSpecifier>(new DeviceSpecifier(systemId), context));
        _nodeModelFactory.RegisterView(ViewDataSource.ConventionalDevice, (editState, systemId, context) => editState == EditModeState.Editing ? modelFactory.Create<IConventionalDeviceEditView, ConventionalDeviceSpecifier>(new ConventionalDeviceSpecifier(systemId), context) : modelFactory.Create<IConventionalDeviceView, ConventionalDeviceSpecifier>(new ConventionalDeviceSpecifier(systemId), context));

        // Both screen kinds on lines 162 and 164 share this one view model factory. It is created
        // with DeviceScreenMode.Standalone and not with either screen mode.
        _deviceScreenViewModelFactory = new DeviceScreenViewModelFactory(logger, modelFactory, modelContext, _deviceScreenErrorHandler, _deviceMessenger, _deviceScreenAccessServices,
            _nodeModelHandlerFactory, DeviceScreenMode.Standalone, unsolicitedUiService, _navigationControlViewModelFactory,
            _navigationControlMenuBuilderFactory, _nodeSelectionViewModelFactory, uipInformationProvider, deviceConnectionStatusAdministrator,
            _eSignatureService, eventAggregator, _deviceScreenHostOptions);

        // Passed to both screen modes below; it is the only consumer of the activity,
        // subscription, serialization and notification services.
        _subWindowContentFactory = new SubWindowContentFactory(logger, _deviceScreenErrorHandler, _deviceMessenger,
            activityManager, subscriptionActivityManager, dataSerializationService, notificationService);

        // Screens are registered as lambdas, so no screen is built during Bootstrap; one is built
        // each time the factory invokes the lambda for its mode.
        _deviceScreenFactory = new DeviceScreenFactory();
        // FullHosted and PartiallyHosted take the same arguments, including the shared view model
        // factory, and differ only in the screen class they construct.
        _deviceScreenFactory.RegisterDeviceScreen(DeviceScreenMode.FullHosted, () => new FullDeviceScreen(logger, _deviceMessenger, _deviceScreenErrorHandler, _deviceScreenAccessServices, _nodeSelectionListProvider,
            _deviceScreenViewModelFactory, _nodeModelHandlerFactory, _subWindowContentFactory, uipLauncherFactory, uipInformationProvider, deviceConnectionStatusAdministrator, deviceTypeInfoProvider, _eSignatureService, eventAggregator, _deviceScreenHostOptions));
        _deviceScreenFactory.RegisterDeviceScreen(DeviceScreenMode.PartiallyHosted, () => new PartialDeviceScreen(logger, _deviceMessenger, _deviceScreenErrorHandler, _deviceScreenAccessServices, _nodeSelectionListProvider,
            _deviceScreenViewModelFactory, _nodeModelHandlerFactory, _subWindowContentFactory, uipLauncherFactory, uipInformationProvider, deviceConnectionStatusAdministrator, deviceTypeInfoProvider, _eSignatureService, eventAggregator, _deviceScreenHostOptions));
        // The creator gets the screen factory and host options; everything else reaches screens
        // through the lambdas registered on that factory.
        return new DeviceScreenCreator(logger, _deviceScreenFactory, eventAggregator, _deviceScreenHostOptions);
    }
    #endregion Public Methods

    /// <summary>
    /// Releases nine of the built parts, roughly from consumers down to what they use, so the
    /// messenger and error handler, which nearly everything took, go last. Each field is set to
    /// null afterwards, so a second call finds nothing left to release.
    /// </summary>
    public void Dispose()
    {
        // Fields with a concrete type are disposed directly, with ?. guarding the case where
        // Bootstrap never ran.
        _deviceScreenFactory?.Dispose();
        _deviceScreenFactory = null;
        _subWindowContentFactory?.Dispose();
        _subWindowContentFactory = null;
        (_deviceScreenViewModelFactory as IDisposable)?.Dispose();
        // Interface-typed fields are disposed through an as IDisposable cast, so an implementation
        // that is not disposable is only dropped and not released.
        _deviceScreenViewModelFactory = null;
        (_nodeModelHandlerFactory as IDisposable)?.Dispose();
        _nodeModelHandlerFactory = null;
        _nodeModelFactory?.Dispose();
        _nodeModelFactory = null;
        _deviceModelAdministrator?.Dispose();
        _deviceModelAdministrator = null;
        (_deviceScreenAccessServices as IDisposable)?.Dispose();
        _deviceScreenAccessServices = null;
        // Disposed after every part that was given it at construction, apart from the error
        // handler that follows.
        _deviceMessenger?.Dispose();
        _deviceMessenger = null;
        (_deviceScreenErrorHandler as IDisposable)?.Dispose();
        _deviceScreenErrorHandler = null;
    }
}
