using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.Navigation.Controls;
using System;

#nullable enable

namespace Velledex.DeviceScreens.ViewModel.Factories;

/// <inheritdoc cref="INavigationControlViewModelFactory" />
public class NavigationControlViewModelFactory: INavigationControlViewModelFactory
    {
        /// <summary>
        /// Logger for the current lifetime.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// This variable holds the instance reference of the IDeviceMessenger for the current lifetime.
        /// </summary>
        private readonly IDeviceMessenger messenger;

        /// <summary>
        /// This variable holds the instance reference of the IDeviceScreenErrorHandler for the current lifetime.
        /// </summary>
        private readonly IDeviceScreenErrorHandler errorHandler;

        /// <summary>
        /// This variable holds the instance reference of the IDeviceTypeInfoProvider for the current lifetime.
        /// </summary>
        private readonly IDeviceTypeInfoProvider deviceTypeInfoProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigationControlViewModelFactory"/> class.
        /// </summary>
        /// <param name="logger">Logger for the current lifetime.</param>
        public NavigationControlViewModelFactory(ILogger logger, IDeviceMessenger messenger, IDeviceScreenErrorHandler errorHandler, IDeviceTypeInfoProvider? deviceTypeInfoProvider)
        {
            // All four dependencies are checked here, so the factory never hands a null logger,
            // messenger or error handler to a created view model.
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this.messenger = messenger ?? throw new ArgumentNullException(nameof(messenger));
            this.errorHandler = errorHandler ?? throw new ArgumentNullException(nameof(errorHandler));
            // The parameter is declared nullable, yet a null value still throws, so in practice
            // the provider is required.
            this.deviceTypeInfoProvider = deviceTypeInfoProvider ?? throw new ArgumentNullException(nameof(deviceTypeInfoProvider));
        }

        /// <summary>
        /// The save/cancel services, callback and menu builder are passed on unchecked; each call
        /// gets its own set, while the four stored dependencies are shared by every view model this
        /// factory creates.
        /// </summary>
        public INavigationControlViewModel CreateNavigationControlViewModel(ISaveCancelServices saveCancelServices, ISaveCancelCallback saveCancelCallback, INavigationControlMenuBuilder menuBuilder)
        {
            // A new view model is built on every call; the factory keeps no reference to it.
            return new NavigationControlViewModel(this.logger, this.messenger, this.errorHandler, saveCancelServices, saveCancelCallback, menuBuilder);
        }
    }
