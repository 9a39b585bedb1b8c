using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.NodeModelHandler;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Collections.Generic;

#nullable enable

namespace Velledex.DeviceScreens.ViewModel.Factories;

/// <summary>
/// This class holds methods to Create NodeModelHandlers.
/// </summary>
/// <seealso cref="INodeModelHandlerFactory" />
public class NodeModelHandlerFactory : INodeModelHandlerFactory, IDeviceNodeModelHandlerFactory, ICompareNodeModelHandlerFactory, IDisposable
{
    /// <summary>
    /// This variable holds the registered handler callbacks per device screen type for the current lifetime.
    /// </summary>
    private readonly Dictionary<DeviceScreenType, Func<INodeDetails, INodeModelHandler>> handlerFactoryCallbacks = [];

    /// <summary>
    /// This variable hold the instance reference of the IDeviceModelFactory created for the current lifetime.
    /// </summary>
    private readonly INodeModelFactory deviceModelFactory;

    /// <summary>
    /// This variable hold the instance reference of the ModelContext class created for the current lifetime.
    /// </summary>
    private readonly IModelContext modelContext;

    /// <summary>
    /// This variable hold the instance reference of Logger created for the current lifetime.
    /// </summary>
    private readonly ILogger logger;

    /// <summary>
    /// This field and the ones below are checked for null in the constructor and are passed
    /// unchanged to every compare handler.
    /// </summary>
    private readonly IDeviceScreenErrorHandler errorHandler;

    private readonly IDeviceScreenAccessServices deviceScreenAccessServices;

    private readonly IContainerDefaultLabelProvider containerDefaultLabelProvider;

    private readonly IDeviceTypeInfoProvider deviceTypeInfoProvider;

    private readonly IDeviceModelAdministrator deviceModelAdministrator;

    private readonly IDeviceConnectionStatusServiceAdministrator deviceConnectionStatusServiceAdministrator;

    /// <summary>
    /// Describes the NodeModelHandlerFactory class
    /// </summary>
    /// <param name="deviceModelFactory">Factory for building device models and a model tree</param>
    /// <param name="modelContext">Class that holds model instance.</param>
    /// <param name="logger">Logger for the class</param>
    public NodeModelHandlerFactory(INodeModelFactory deviceModelFactory, IModelContext modelContext, ILogger logger,
        IDeviceScreenErrorHandler errorHandler, IDeviceScreenAccessServices deviceScreenAccessServices, IContainerDefaultLabelProvider containerDefaultLabelProvider,
        IDeviceTypeInfoProvider deviceTypeInfoProvider, IDeviceModelAdministrator deviceModelAdministrator, IDeviceConnectionStatusServiceAdministrator deviceConnectionStatusServiceAdministrator)
    {
        this.deviceModelFactory = deviceModelFactory ?? throw new ArgumentNullException(nameof(deviceModelFactory));
        this.modelContext = modelContext ?? throw new ArgumentNullException(nameof(modelContext));
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        this.errorHandler = errorHandler ?? throw new ArgumentNullException(nameof(errorHandler));
        this.deviceScreenAccessServices = deviceScreenAccessServices ?? throw new ArgumentNullException(nameof(deviceScreenAccessServices));
        this.containerDefaultLabelProvider = containerDefaultLabelProvider ?? throw new ArgumentNullException(nameof(containerDefaultLabelProvider));
        this.deviceTypeInfoProvider = deviceTypeInfoProvider ?? throw new ArgumentNullException(nameof(deviceTypeInfoProvider));
        this.deviceModelAdministrator = deviceModelAdministrator ?? throw new ArgumentNullException(nameof(deviceModelAdministrator));
        this.deviceConnectionStatusServiceAdministrator = deviceConnectionStatusServiceAdministrator ?? throw new ArgumentNullException(nameof(deviceConnectionStatusServiceAdministrator));
    }

    /// <summary>
    /// This method is used to create the INodeModelHandler
    /// </summary>
    /// <param name="nodeDetail">Instance of NodeDetail class</param>
    /// <param name="deviceScreenType">Device screen Type</param>
    /// <returns> Instance of INodeModelHandler class</returns>
    public INodeModelHandler CreateNodeModelHandler(INodeDetails nodeDetail, DeviceScreenType deviceScreenType)
    {
        // check arguments
        if (nodeDetail == null) throw new ArgumentNullException(nameof(nodeDetail));

        // A screen type with no registered callback makes the dictionary indexer throw
        // KeyNotFoundException, so RegisterNodeModelHandler must run for that type first. After
        // Dispose clears the callbacks, every call fails in the same way.
        return this.handlerFactoryCallbacks[deviceScreenType](nodeDetail);
    }

    /// <inheritdoc cref="INodeModelHandlerFactory"/>
    public ICompareNodeModelHandler CreateCompareNodeModelHandler(INodeDetails nodeDetail, List<INodeDetails> compareToNodeDetailsList)
    {
        if (nodeDetail == null)
        {
            throw new ArgumentNullException(nameof(nodeDetail));
        }

        if (compareToNodeDetailsList == null)
        {
            throw new ArgumentNullException(nameof(compareToNodeDetailsList));
        }

        // An empty list is rejected with ArgumentNullException, not ArgumentException, so callers
        // that catch null errors also catch this case.
        if (compareToNodeDetailsList.Count < 1)
        {
            throw new ArgumentNullException(nameof(compareToNodeDetailsList));
        }

        // The factory passes itself in, so the compare handler can go back through it to create
        // further handlers.
        return new CompareNodeModelHandler(nodeDetail, compareToNodeDetailsList, this, this.deviceModelFactory, this.modelContext, this.logger, this.errorHandler,
            this.deviceScreenAccessServices, this.containerDefaultLabelProvider, this.deviceTypeInfoProvider, this.deviceModelAdministrator, this.deviceConnectionStatusServiceAdministrator);
    }

    /// <inheritdoc cref="INodeModelHandlerFactory"/>
    public ICompareNodeModelHandler CreateCompareNodeModelHandler(IDeviceNodeModelHandler compareFromNodeModelHandler, IDeviceNodeModelHandler compareToNodeModelHandler)
    {
        if (compareFromNodeModelHandler == null)
        {
            throw new ArgumentNullException(nameof(compareFromNodeModelHandler));
        }

        if (compareToNodeModelHandler == null)
        {
            throw new ArgumentNullException(nameof(compareToNodeModelHandler));
        }

        // This overload takes handlers that already exist, not node details, and passes them on in
        // from/to order.
        return new CompareNodeModelHandler(compareFromNodeModelHandler, compareToNodeModelHandler, this, this.deviceModelFactory, this.modelContext, this.logger, this.errorHandler,
            this.deviceScreenAccessServices, this.containerDefaultLabelProvider, this.deviceTypeInfoProvider, this.deviceModelAdministrator, this.deviceConnectionStatusServiceAdministrator);
    }

    /// <summary>
    /// This method is used to register the callback methods
    /// </summary>
    /// <param name="deviceType">Enum of Device Screen Type</param>
    /// <param name="nodeModelHandler">Callback method to be called</param>
    public void RegisterNodeModelHandler(DeviceScreenType deviceType, Func<INodeDetails, INodeModelHandler> nodeModelHandler)
    {
        // Dictionary.Add throws ArgumentException when the screen type is already registered, so
        // each type can be registered only once in the factory's lifetime. The callback itself is
        // not checked for null, so a null callback only fails later, when CreateNodeModelHandler
        // calls it.
        this.handlerFactoryCallbacks.Add(deviceType, nodeModelHandler);
    }

    /// <inheritdoc cref="IDisposable.Dispose" />
    public void Dispose()
    {
        // Only the callback registrations are removed. The injected services are not disposed
        // here, because the factory does not own them.
        this.handlerFactoryCallbacks.Clear();
    }
}
