namespace Velledex.DeviceModel.Core.NavigationControlMenuBuilders
{
    using System;
    using System.Collections.Generic;
    using Velledex.DeviceScreens.Common.Interfaces;
    using Velledex.DeviceScreens.Interfaces;
    using Velledex.CCS.Common.Logging.Interfaces;

    /// <summary>
    ///     This class creates NavigationControlMenuBuilders objects.
    /// </summary>
    /// <seealso cref="NavigationControlMenuBuilderFactory" />
    public class NavigationControlMenuBuilderFactory : INavigationControlMenuBuilderFactory
    {
        /// <summary>
        /// Shared by every builder this factory creates, so all menus built for one screen use the
        /// same sorter and view model factory.
        /// </summary>
        private readonly IMainRootNavigationItemViewModelFactory _mainRootNavigationItemViewModelFactory;
        private readonly INavigationRootMenuSorter _navigationRootMenuSorter;
        private readonly IDeviceScreenErrorHandler _errorHandler;
        private readonly ILogger _logger;
        /// <summary>
        /// Not checked for null in the constructor, unlike the other dependencies, so a null
        /// messenger is passed through to the builders unchanged.
        /// </summary>
        private readonly IDeviceMessenger _messenger;
        private readonly IDeviceTypeInfoProvider _deviceTypeInfoProvider;

        /// <summary>
        ///     Initializes a new instance of the <see cref="NavigationControlMenuBuilderFactory" /> class.
        /// </summary>
        /// <param name="logger">The logger <see cref="ILogger"/>.</param>
        /// <param name="errorHandler">The device screen error handler <see cref="IDeviceScreenErrorHandler"/>.</param>
        /// <param name="messenger">The device messenger <see cref="IDeviceMessenger"/>.</param>
        /// <param name="mainRootNavigationItemViewModelFactory">
        ///     The main root navigation item view model <see cref="IMainRootNavigationItemViewModelFactory"/>.
        /// </param>
        /// <param name="navigationRootMenuSorter">
        ///     The navigation root menu sorter <see cref="INavigationRootMenuSorter"/>.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///     <para><paramref name="logger"/> is <see langword="null"/>.</para>
        ///     <para><paramref name="errorHandler"/> is <see langword="null"/>.</para>
        ///     <para><paramref name="mainRootNavigationItemViewModelFactory"/> is <see langword="null"/>.</para>
        ///     <para><paramref name="navigationRootMenuSorter"/> is <see langword="null"/>.</para>
        ///     <para><paramref name="deviceTypeInfoProvider"/> is <see langword="null"/>.</para>
        /// </exception>
        public NavigationControlMenuBuilderFactory(
            ILogger logger, 
            IDeviceScreenErrorHandler errorHandler, 
            IDeviceMessenger messenger,
            IMainRootNavigationItemViewModelFactory mainRootNavigationItemViewModelFactory, 
            INavigationRootMenuSorter navigationRootMenuSorter,
            IDeviceTypeInfoProvider deviceTypeInfoProvider)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (errorHandler == null)
            {
                throw new ArgumentNullException("errorHandler");
            }

            if (mainRootNavigationItemViewModelFactory == null)
            {
                throw new ArgumentNullException("mainRootNavigationItemViewModelFactory");
            }

            if (navigationRootMenuSorter == null)
            {
                throw new ArgumentNullException("navigationRootMenuSorter");
            }

            if (deviceTypeInfoProvider == null)
            {
                throw new ArgumentNullException("deviceTypeInfoProvider");
            }

            // Assignment happens only after every check has passed, so a failed constructor never
            // leaves a partly filled instance.
            _logger = logger;
            _errorHandler = errorHandler;
            _messenger = messenger;
            _mainRootNavigationItemViewModelFactory = mainRootNavigationItemViewModelFactory;
            _navigationRootMenuSorter = navigationRootMenuSorter;
            _deviceTypeInfoProvider = deviceTypeInfoProvider;
        }

        /// <summary>
        ///     Gets a NavigationControlMenu builder.
        /// </summary>
        /// <param name="modelProvider">The model provider that represents the device.</param>
        /// <param name="selectedNodeInformations">The selected node information.</param>
        /// <param name="saveCancelServices">The current save cancel services.</param>
        /// <param name="displayAreaViewModelFactory">A factory that can create DisplayArea ViewModels.</param>
        /// <param name="currentNodeInformation">The current node information from the devicecection's current loaded UID.</param>
        /// <param name="editableNodeModelHandler">The editable node model handler <see cref="IEditableNodeModelHandler"/>.</param>
        /// <returns>Returns the builder for navigation control menus.</returns>
        public INavigationControlMenuBuilder GetBuilder(
            IDeviceModelProvider modelProvider,
            List<INodeInformation> selectedNodeInformations,
            ISaveCancelServices saveCancelServices,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeInformation currentNodeInformation,
            IEditableNodeModelHandler editableNodeModelHandler)
        {
            // The count of selected nodes alone picks the builder; a null list throws
            // NullReferenceException here before any builder is made.
            switch (selectedNodeInformations.Count)
            {
                // An empty selection falls through to the single node builder, which then relies
                // on the current node information or on the base class to supply a view.
                case 0:
                case 1:
                    return new SingleNodeNavigationControlMenuBuilder(
                        _logger,
                        _errorHandler,
                        _messenger,
                        selectedNodeInformations,
                        saveCancelServices, 
                        displayAreaViewModelFactory,
                        modelProvider, 
                        _mainRootNavigationItemViewModelFactory, 
                        _navigationRootMenuSorter,
                        _deviceTypeInfoProvider,
                        currentNodeInformation,
                        editableNodeModelHandler);
                // Two or more selected nodes switch to compare mode.
                default:
                    // The handler is cast, so in compare mode the caller must pass an
                    // ICompareNodeModelHandler; any other handler throws InvalidCastException
                    // here.
                    return new CompareNavigationControlMenuBuilder(
                        _logger,
                        _errorHandler,
                        _messenger,
                        selectedNodeInformations,
                        saveCancelServices,
                        displayAreaViewModelFactory,
                        modelProvider,
                        _mainRootNavigationItemViewModelFactory,
                        _navigationRootMenuSorter,
                        _deviceTypeInfoProvider,
                        currentNodeInformation,
                        (ICompareNodeModelHandler)editableNodeModelHandler);
            }
        }
    }
}
