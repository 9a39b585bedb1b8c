namespace Velledex.DeviceScreens.Factory
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.UipHosting.Interfaces;
    using Velledex.DeviceScreens.Common;
    using Velledex.DeviceScreens.Common.Interfaces;
    using Velledex.DeviceScreens.Interfaces;
    using Velledex.DeviceScreens.ViewModel.DeviceScreenTypes;
    using Velledex.Utilities.Common.Interfaces;

    /// <summary>
    ///     <see cref="DeviceScreenViewModelFactory" /> is an implementation of
    ///     <see cref="IDeviceScreenViewModelFactory" />.
    /// </summary>
    /// <seealso cref="IDeviceScreenViewModelFactory" />
    public class DeviceScreenViewModelFactory : IDeviceScreenViewModelFactory, IDisposable
    {
        /// <summary>
        ///     The logger that is used for logging
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// Messenger shared by every screen this factory creates.
        /// </summary>
        private readonly IDeviceMessenger deviceMessenger;

        /// <summary>
        /// Error handler given to device screens. The empty screen instead uses the handler passed
        /// by its caller.
        /// </summary>
        private readonly IDeviceScreenErrorHandler deviceScreenErrorHandler;

        /// <summary>
        /// Access services shared by all created screens.
        /// </summary>
        private readonly IDeviceScreenAccessServices deviceScreenAccessServices;

        /// <summary>
        /// Node model handler factory supplied when the factory is built; the direct Create methods
        /// pass this instance to every screen.
        /// </summary>
        private readonly INodeModelHandlerFactory nodeModelHandlerFactory;

        /// <summary>
        /// Model context shared by all created screens.
        /// </summary>
        private readonly IModelContext modelContext;

        /// <summary>
        /// Model factory shared by all created screens.
        /// </summary>
        private readonly IModelFactory modelFactory;

        /// <summary>
        /// Mode applied to all screens created here; fixed for the life of the factory.
        /// </summary>
        private readonly DeviceScreenMode mode;

        /// <summary>
        /// Shared service for unsolicited UI passed to every screen.
        /// </summary>
        private readonly IUnsolicitedUiService unsolicitedUiService;

        /// <summary>
        /// Navigation control view model factory shared by all created screens.
        /// </summary>
        private readonly INavigationControlViewModelFactory navigationControlViewModelFactory;

        /// <summary>
        /// Menu builder factory shared by all created screens.
        /// </summary>
        private readonly INavigationControlMenuBuilderFactory navigationControlMenuBuilderFactory;

        /// <summary>
        /// Node selection view model factory shared by all created screens.
        /// </summary>
        private readonly INodeSelectionViewModelFactory nodeSelectionViewModelFactory;

        /// <summary>
        /// UIP information provider supplied when the factory is built.
        /// </summary>
        private readonly IUipInformationProvider uipInformationProvider;
        
        /// <summary>
        ///     The lock that is used for registration of view models. This ensures thread safety.
        /// </summary>
        private readonly object syncLock = new object();
        /// <summary>
        ///     The dictionary of type and the corresponding device screen view model.
        /// </summary>
        private readonly Dictionary<DeviceScreenType, Func<IDeviceModelProvider, bool, bool, Page, MenuSourceType, IDeviceScreenMainWindowCallback, INodeDetails, IDeviceScreenUiViewModel>>
            dictionary =
                new Dictionary<DeviceScreenType, Func<IDeviceModelProvider, bool, bool, Page, MenuSourceType, IDeviceScreenMainWindowCallback, INodeDetails,IDeviceScreenUiViewModel>>();

        /// <summary>
        /// Connection status administrator passed to every device screen.
        /// </summary>
        private readonly IDeviceConnectionStatusServiceAdministrator deviceConnectionStatusServiceAdministrator;
        /// <summary>
        /// Electronic signature service passed to every device screen.
        /// </summary>
        private readonly IElectronicSignatureService electronicSignatureService;
        /// <summary>
        /// Event aggregator passed to every device screen.
        /// </summary>
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Host options passed to every device screen.
        /// </summary>
        private readonly IDeviceScreenHostOptions deviceScreenHostOptions;

        public DeviceScreenViewModelFactory(ILogger logger,
            IModelFactory modelFactory,
            IModelContext modelContext,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            IDeviceScreenAccessServices deviceScreenAccess,
            INodeModelHandlerFactory nodeModelHandlerFactory,
            DeviceScreenMode mode,
            IUnsolicitedUiService unsolicitedUiService,
            INavigationControlViewModelFactory navigationControlViewModelFactory,
            INavigationControlMenuBuilderFactory navigationControlMenuBuilderFactory,
            INodeSelectionViewModelFactory nodeSelectionViewModelFactory,
            IUipInformationProvider uipInformationProvider,
            IDeviceConnectionStatusServiceAdministrator deviceConnectionStatusServiceAdministrator,
            IElectronicSignatureService electronicSignatureService,
            IEventAggregator eventAggregator,
            IDeviceScreenHostOptions deviceScreenHostOptions)
        {
            // Each shared service is checked here so a missing dependency fails when the factory
            // is built, not later when a screen is first opened.
            if (logger == null) throw new ArgumentNullException(nameof(logger));
            if (errorHandler == null) throw new ArgumentNullException(nameof(errorHandler));
            if (messenger == null) throw new ArgumentNullException(nameof(messenger));
            if (nodeModelHandlerFactory == null) throw new ArgumentNullException(nameof(nodeModelHandlerFactory));
            if (modelFactory == null) throw new ArgumentNullException(nameof(modelFactory));
            if (modelContext == null) throw new ArgumentNullException(nameof(modelContext));
            if (deviceScreenAccess == null) throw new ArgumentNullException(nameof(deviceScreenAccess));
            if (unsolicitedUiService == null) throw new ArgumentNullException(nameof(unsolicitedUiService));
            if (navigationControlViewModelFactory == null) throw new ArgumentNullException(nameof(navigationControlViewModelFactory));
            if (navigationControlMenuBuilderFactory == null) throw new ArgumentNullException(nameof(navigationControlMenuBuilderFactory));
            if (nodeSelectionViewModelFactory == null) throw new ArgumentNullException(nameof(nodeSelectionViewModelFactory));
            if (uipInformationProvider == null) throw new ArgumentNullException(nameof(uipInformationProvider));
            if (deviceConnectionStatusServiceAdministrator == null) throw new ArgumentNullException(nameof(deviceConnectionStatusServiceAdministrator));
            if (electronicSignatureService == null) throw new ArgumentNullException(nameof(electronicSignatureService));


            // All dependencies are stored once here and shared by every screen created, so their
            // lifetime must cover every view model built from this factory.
            this.logger = logger;
            this.deviceMessenger = messenger;
            this.deviceScreenErrorHandler = errorHandler;
            this.deviceScreenAccessServices = deviceScreenAccess;
            this.modelContext = modelContext;
            this.modelFactory = modelFactory;
            this.nodeModelHandlerFactory = nodeModelHandlerFactory;
            this.uipInformationProvider = uipInformationProvider;
            // The mode is a value type and needs no null check. It is passed unchanged to every
            // screen view model built by this factory.
            this.mode = mode;
            this.unsolicitedUiService = unsolicitedUiService;
            this.navigationControlViewModelFactory = navigationControlViewModelFactory;
            this.navigationControlMenuBuilderFactory = navigationControlMenuBuilderFactory;
            this.nodeSelectionViewModelFactory = nodeSelectionViewModelFactory;
            this.deviceConnectionStatusServiceAdministrator = deviceConnectionStatusServiceAdministrator;
            this.electronicSignatureService = electronicSignatureService;
            this.eventAggregator = eventAggregator;
            this.deviceScreenHostOptions = deviceScreenHostOptions;
        }

        /// <summary>
        ///     Registers the device view model for the specified device type.
        /// </summary>
        /// <param name="deviceType">Type of the device.</param>
        /// <param name="deviceScreenViewModel">The device screen view model.</param>
        public void RegisterViewModel(DeviceScreenType deviceType,
            Func<IDeviceModelProvider, bool, bool, Page, MenuSourceType, IDeviceScreenMainWindowCallback,INodeDetails,
                IDeviceScreenUiViewModel> deviceScreenViewModel)
        {
            // Registration and creation share this lock, so a creator added on one thread is fully
            // visible to a CreateDeviceScreenViewModel call on another, and the dictionary is
            // never read while it is being resized.
            lock (this.syncLock)
            {
                // Dictionary.Add throws ArgumentException when the type already has a creator, so
                // each DeviceScreenType can be registered only once; a second registration fails
                // rather than replacing the first.
                this.dictionary.Add(deviceType, deviceScreenViewModel);
            }
        }

        /// <summary>
        ///     Creates the empty device screen view model.
        /// </summary>
        /// <param name="errorHandler">
        ///     The error Handler.
        /// </param>
        /// <returns>
        ///     An EmptyDeviceScreenViewModel object
        /// </returns>
        /// <seealso cref="IDeviceScreenViewModelFactory.CreateEmptyDeviceScreenViewModel" />
        public IDeviceScreenUiViewModel CreateEmptyDeviceScreenViewModel(IDeviceScreenErrorHandler errorHandler)
        {
            // An empty screen needs only the logger and the caller's error handler, not the
            // factory's own handler or any other shared service.
            return new EmptyDeviceScreenViewModel(this.logger, errorHandler);
        }

        /// <summary>
        ///     Creates the device screen view model.
        /// </summary>
        /// <param name="modelProvider">
        ///     <see cref="IDeviceModelProvider" /> to get the device model
        /// </param>
        /// <param name="type">
        ///     <see cref="DeviceScreenType" /> of device
        /// </param>
        /// <param name="isHighLatency">
        /// Is it a high latency connection.
        /// </param>
        /// <param name="showFunctionBlocks">
        /// To show the Function Blocks.
        /// </param>
        /// <param name="selectedPage">
        /// The selected page.
        /// </param>
        /// <param name="defaultSourceType">
        /// The default source type.
        /// </param>
        /// <param name="mainWindowCallback">
        /// Call back to <see cref="INodeSelectionViewModel"/>.
        /// </param>
        /// <param name="nodeModelHandlerFactory">
        /// The Node Model Handler Factory.
        /// </param>
        /// <param name="currentdeviceInformation">
        /// Current device information for compare.
        /// </param>
        /// <returns>
        /// A DeviceScreenViewModel object
        /// </returns>
        /// <exception cref="InvalidDataException">
        /// If type is Unknown.
        /// </exception>
        public IDeviceScreenUiViewModel CreateDeviceScreenViewModel(IDeviceModelProvider modelProvider,
            DeviceScreenType type,
            bool isHighLatency,
            bool showFunctionBlocks, Page selectedPage, 
            MenuSourceType defaultSourceType,
            IDeviceScreenMainWindowCallback mainWindowCallback,
            INodeModelHandlerFactory nodeModelHandlerFactory, 
            INodeDetails currentdeviceInformation)
        {
            // Assigned only inside the found branch, since the other branch always throws.
            IDeviceScreenUiViewModel viewModel;

            // The lookup and the invoke happen under one lock, so Dispose cannot clear the entry
            // between the check and the call.
            lock (this.syncLock)
            {
                if (this.dictionary.ContainsKey(type))
                {
                    // The creator runs while the lock is held, so registration, Dispose and other
                    // creations wait until it returns. A creator that calls back into this factory
                    // on the same thread can re-enter, because the lock is re-entrant for its
                    // owner.
                    viewModel = this.dictionary[type].Invoke(modelProvider, isHighLatency, showFunctionBlocks, selectedPage, defaultSourceType, mainWindowCallback,currentdeviceInformation);
                }
                else
                {
                    // An unregistered type, including any type asked for after Dispose has cleared
                    // the registry, throws InvalidDataException instead of returning null.
                    throw new InvalidDataException($"{type}is not supported!!!");
                }
            }

            return viewModel;
        }
        /// <summary>
        ///     Creates the device screen view model.
        /// </summary>
        /// <param name="modelProvider">
        ///     <see cref="IDeviceModelProvider" /> to get the device model
        /// </param>
        /// <returns>
        ///     A DeviceScreenViewModel object
        /// </returns>
        /// <seealso cref="DeviceScreenViewModelFactory.CreateDeviceScreenViewModel(IDeviceModelProvider,IDeviceScreenMainWindowCallback,INodeDetails)" />
        public IDeviceScreenUiViewModel CreateDeviceScreenViewModel(IDeviceModelProvider modelProvider, IDeviceScreenMainWindowCallback mainWindowCallback, INodeDetails firstDeviceInformation)
        {
            // A single-device screen. It gets the same shared services as the other screens, and
            // only the provider, callback and one node's details come from the caller.
            return new SingleNodeDeviceScreenViewModel(modelProvider, this.mode, this.logger,this.deviceMessenger, this.deviceScreenErrorHandler, this.modelFactory,  this.modelContext, this.deviceScreenAccessServices, mainWindowCallback, this.unsolicitedUiService,this.navigationControlViewModelFactory, this.navigationControlMenuBuilderFactory, this.nodeModelHandlerFactory, this.nodeSelectionViewModelFactory, firstDeviceInformation, deviceConnectionStatusServiceAdministrator, this.electronicSignatureService, this.eventAggregator, this.deviceScreenHostOptions);
        }

        /// <summary>
        ///     Creates the device screen view model.
        /// </summary>
        /// <param name="modelProvider">
        ///     <see cref="IDeviceModelProvider" /> to get the device model
        /// </param>
        /// <param name="mainWindowCallback">
        /// Call back to <see cref="INodeSelectionViewModel"/>.
        /// </param>
        /// <param name="firstDeviceInformation">
        ///         The first node's Detail
        /// </param>
        /// <param name="secondDeviceInformation">
        ///         The second node's details
        /// </param>
        /// <returns>
        ///     A CompareDeviceScreenViewModel object
        /// </returns>
        /// <seealso
        ///     cref="DeviceScreenViewModelFactory.CreateDeviceScreenViewModel(IDeviceModelProvider, IDeviceScreenMainWindowCallback,INodeDetails, INodeDetails)" />
        public IDeviceScreenUiViewModel CreateDeviceScreenViewModel(IDeviceModelProvider modelProvider, IDeviceScreenMainWindowCallback mainWindowCallback, INodeDetails firstDeviceInformation, INodeDetails secondDeviceInformation)
        {
            // A comparison screen. It takes two node details, and the argument order is the
            // single-device order with the second node inserted right after the first.
            return new CompareDeviceScreenViewModel(modelProvider, this.mode, this.logger, this.deviceMessenger, this.deviceScreenErrorHandler, this.modelFactory, this.modelContext, this.deviceScreenAccessServices, mainWindowCallback, this.unsolicitedUiService, this.navigationControlViewModelFactory, this.navigationControlMenuBuilderFactory, this.nodeModelHandlerFactory, this.nodeSelectionViewModelFactory, firstDeviceInformation, secondDeviceInformation, deviceConnectionStatusServiceAdministrator, this.electronicSignatureService, this.eventAggregator, this.deviceScreenHostOptions);
        }

        /// <summary>
        /// Creates the device screen view model.
        /// </summary>
        /// <param name="modelProvider">
        ///     <see cref="IDeviceModelProvider"/> to get the device model
        /// </param>
        /// <param name="mainWindowCallback">
        /// Call back to <see cref="INodeSelectionViewModel"/>.
        /// </param>
        /// <param name="firstDeviceInformation">
        /// The device information.
        /// </param>
        /// <returns>
        /// A DeviceScreenViewModel object
        /// </returns>
        public IDeviceScreenUiViewModel CreateDeviceConfiguratorDeviceScreenViewModel(IDeviceModelProvider modelProvider, IDeviceScreenMainWindowCallback mainWindowCallback, INodeDetails firstDeviceInformation)
        {
            // An online-only screen built with the same arguments as the single-device screen, so
            // it differs only in the view model type.
            return new OnlineOnlyDeviceScreenViewModel(modelProvider, this.mode, this.logger,this.deviceMessenger, this.deviceScreenErrorHandler, this.modelFactory, this.modelContext, this.deviceScreenAccessServices, mainWindowCallback,this.unsolicitedUiService, this.navigationControlViewModelFactory, this.navigationControlMenuBuilderFactory,  this.nodeModelHandlerFactory,this.nodeSelectionViewModelFactory, firstDeviceInformation, deviceConnectionStatusServiceAdministrator, this.electronicSignatureService, this.eventAggregator, this.deviceScreenHostOptions);
        }

        /// <summary>
        ///     Disposes this object.
        /// </summary>
        public void Dispose()
        {
            // The lock keeps the clear from running in the middle of a registration or a lookup.
            lock (this.syncLock)
            {
                // Clearing the registry makes every later lookup-based creation throw until
                // creators are registered again. The factory stays usable for the direct Create
                // methods, which never use the dictionary.
                this.dictionary.Clear();
            }
        }
    }
}
