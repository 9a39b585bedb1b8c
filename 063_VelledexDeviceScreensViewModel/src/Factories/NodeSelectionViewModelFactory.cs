using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.NodeSelection;
using Velledex.Utilities.Common.Interfaces;
using System;
using System.Collections.Generic;

namespace Velledex.DeviceScreens.ViewModel.Factories;

/// <summary>
/// This class holds members used to create device selection view model.
/// </summary>
/// <seealso cref="INodeSelectionViewModelFactory" />
public class NodeSelectionViewModelFactory : INodeSelectionViewModelFactory
{

    /// <summary>
    /// This variable holds the instance reference of the logger passed into the constructor for the current lifetime.
    /// </summary>
    private readonly ILogger logger;

    /// <summary>
    /// The node selection list provider passed to the created view models.
    /// </summary>
    private readonly INodeSelectionListProvider nodeSelectionListProvider;

    /// <summary>
    /// This field and eventAggregator are passed to every view model this factory creates.
    /// </summary>
    private readonly IDeviceConnectionStatusServiceAdministrator deviceconeConnectionStatusServiceAdministrator;

    private readonly IEventAggregator eventAggregator;

    /// <summary>
    /// Initializes a new instance of the <see cref="NodeSelectionViewModelFactory"/> class.
    /// </summary>
    /// <param name="logger">The logger.</param>
    public NodeSelectionViewModelFactory(ILogger logger, INodeSelectionListProvider nodeSelectionListProvider, IDeviceConnectionStatusServiceAdministrator deviceconeConnectionStatusServiceAdministrator, IEventAggregator eventAggregator)
    {
        // check parameters
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        this.nodeSelectionListProvider = nodeSelectionListProvider ?? throw new ArgumentNullException(nameof(nodeSelectionListProvider));
        this.deviceconeConnectionStatusServiceAdministrator = deviceconeConnectionStatusServiceAdministrator ?? throw new ArgumentNullException(nameof(deviceconeConnectionStatusServiceAdministrator));
        // Unlike the other dependencies, the event aggregator is not checked, so a null value
        // reaches the created view models.
        this.eventAggregator = eventAggregator;
    }

    /// <summary>
    /// This method is used to create the Device selection view model.
    /// </summary>
    /// <param name="deviceNodeModelhandler">Instance of DeviceNodeModelHandler Class</param>
    /// <param name="deviceScreenType">Device Screen Type</param>
    /// <param name="deviceNodeSelectionCallback">Instance of IDeviceNodeSelection Interface</param>
    /// <returns>Instance of the IDeviceNodeSelectionViewModel Interface</returns>
    public IDeviceNodeSelectionViewModel CreateDeviceSelectionViewModel(IDeviceNodeModelHandler nodeModelHandler, DeviceScreenType deviceScreenType, IDeviceNodeSelectionCallback deviceNodeSelectionCallback, INodeModelHandlerFactory deviceNodeModelhandlerFactory, IDeviceSelectionNotificationCallback deviceSelectionNotificationCallback)
    {
        // check parameters
        if (nodeModelHandler == null)
        {
            throw new ArgumentNullException(nameof(nodeModelHandler));
        }

        if (deviceNodeSelectionCallback == null)
        {
            throw new ArgumentNullException(nameof(deviceNodeSelectionCallback));
        }

        if (deviceNodeModelhandlerFactory == null)
        {
            throw new ArgumentNullException(nameof(deviceNodeModelhandlerFactory));
        }

        // The screen type and the notification callback are passed on without a check; only the
        // handler, the selection callback and the factory are required.
        return new DeviceNodeSelectionViewModel(this.nodeSelectionListProvider, this.logger, nodeModelHandler, deviceScreenType, deviceNodeSelectionCallback, deviceNodeModelhandlerFactory, deviceSelectionNotificationCallback, deviceconeConnectionStatusServiceAdministrator, this.eventAggregator);
    }

    /// <summary>
    /// This method is used to create the Device without selection view model.
    /// </summary>
    /// <param name="deviceNodeModelhandler">Instance of DeviceNodeModelHandler Class</param>
    /// <returns>Instance of the IDeviceNodeSelectionViewModel Interface</returns>
    public IDeviceNodeWithoutSelectionViewModel CreateDeviceWithoutSelectionViewModel(IDeviceNodeModelHandler nodeModelHandler, INodeModelHandlerFactory deviceNodeModelhandlerFactory)
    {
        // check parameters
        if (nodeModelHandler == null)
        {
            throw new ArgumentNullException(nameof(nodeModelHandler));
        }

        if (deviceNodeModelhandlerFactory == null)
        {
            throw new ArgumentNullException(nameof(deviceNodeModelhandlerFactory));
        }

        // Only the handler and the factory are required here, because this view model takes no
        // screen type and no callbacks.
        return new DeviceNodeOnlineOnlyWithoutSelectionViewModel(this.nodeSelectionListProvider, this.logger, nodeModelHandler, deviceNodeModelhandlerFactory, deviceconeConnectionStatusServiceAdministrator, this.eventAggregator);
    }

    /// <summary>
    /// CompareNodeSelectionViewModel
    /// </summary>
    /// <param name="deviceNodeSelectionDetails">List of NodeSelectionDetails</param>
    /// <param name="compareNodeModelhandler">Instance of CompareNodeModelHandler</param>
    /// <param name="compareNodeSelectionCallback">Instance of ICompareNodeSelectionCallback</param>
    /// <returns> Instance of CompareNodeSelectionViewModel</returns>
    public ICompareNodeSelectionViewModel CreateCompareDeviceSelectionViewModel(IDeviceMessenger messenger, ICompareNodeModelHandler compareNodeModelhandler, DeviceScreenType deviceScreenType, List<INodeDetails> deviceNodeSelectionDetails, ICompareNodeSelectionCallback compareNodeSelectionCallback, INodeModelHandlerFactory nodeModelHandlerFactory, IDeviceSelectionNotificationCallback deviceSelectionNotificationCallback, DateTime selecteDateTime)
    {
        // check parameters
        if (compareNodeModelhandler == null)
        {
            throw new ArgumentNullException(nameof(compareNodeModelhandler));
        }

        if (compareNodeSelectionCallback is null)
        {
            throw new ArgumentNullException(nameof(compareNodeSelectionCallback));
        }

        if (deviceNodeSelectionDetails is null)
        {
            // Here a null list throws InvalidOperationException rather than ArgumentNullException,
            // so callers catching argument exceptions will not catch it.
            throw new InvalidOperationException(nameof(deviceNodeSelectionDetails));
        }

        List<ICompareDeviceNodeSelectionViewModel> compareDeviceNodeSelectionViewModelList;

        ICompareDeviceNodeSelectionViewModel compareFromDeviceNodeSelectionViewModel;
        ICompareDeviceNodeSelectionViewModel compareToDeviceNodeSelectionViewModel;
        // A comparison always needs exactly two entries, the compare-from node at index 0 and the
        // compare-to node at index 1. Any other count throws.
        if (deviceNodeSelectionDetails.Count == 2)
        {

            // The factory is only checked once the list count is confirmed, so with a wrong count
            // the exception names the list even if the factory is also null.
            if (nodeModelHandlerFactory == null)
            {
                throw new InvalidOperationException(nameof(nodeModelHandlerFactory));
            }

            compareDeviceNodeSelectionViewModelList = [];

            // The compare-from side always gets canShowCheckbox false and showParameter true. The
            // handler is cast to IDeviceNodeModelHandler, so a handler of another type throws
            // InvalidCastException.
            compareFromDeviceNodeSelectionViewModel = this.CreateCompareDeviceSelectionViewModel((IDeviceNodeModelHandler)compareNodeModelhandler.CompareFromNodeModelHandler, deviceScreenType, nodeModelHandlerFactory, false, true, selecteDateTime, deviceSelectionNotificationCallback);
            compareDeviceNodeSelectionViewModelList.Add(compareFromDeviceNodeSelectionViewModel);

            // If both entries have the same NodeSystemId, the compare-to side gets a checkbox. For
            // different systems it gets none. In both cases showParameter is false, so only the
            // compare-from side shows it.
            if (deviceNodeSelectionDetails[0].NodeSystemId.Equals(deviceNodeSelectionDetails[1].NodeSystemId))
            {
                compareToDeviceNodeSelectionViewModel = this.CreateCompareDeviceSelectionViewModel((IDeviceNodeModelHandler)compareNodeModelhandler.CompareToNodeModelHandler, deviceScreenType, nodeModelHandlerFactory, true, false, selecteDateTime, deviceSelectionNotificationCallback);
            }
            else
            {
                compareToDeviceNodeSelectionViewModel = this.CreateCompareDeviceSelectionViewModel((IDeviceNodeModelHandler)compareNodeModelhandler.CompareToNodeModelHandler, deviceScreenType, nodeModelHandlerFactory, false, false, selecteDateTime, deviceSelectionNotificationCallback);
            }

            // The list order is from first, then to, and the created view model receives the list
            // in that order.
            compareDeviceNodeSelectionViewModelList.Add(compareToDeviceNodeSelectionViewModel);
        }
        else
        {
            // For example, one entry or three entries end up here.
            throw new InvalidOperationException(nameof(deviceNodeSelectionDetails));
        }

        // The messenger is passed on without a check.
        return new CompareNodeSelectionViewModel(this.nodeSelectionListProvider, this.logger, compareNodeModelhandler, messenger, compareDeviceNodeSelectionViewModelList, compareNodeSelectionCallback, deviceconeConnectionStatusServiceAdministrator, this.eventAggregator);
    }

    /// <summary>
    /// This method is used to instantiate the CompareDeviceNodeSelectionViewModel class.
    /// </summary>
    /// <param name="nodeModelHandler">Instance of INodeModelHandler interface</param>
    /// <param name="deviceScreenType">Enum of device screen type</param>
    /// <param name="deviceNodeModelhandlerFactory">Instance of INodeModelHandlerFactory interface</param>
    /// <param name="canShowCheckbox">boolean checkbox</param>
    /// <param name="showParameter">Boolean if showParameter</param>
    /// <param name="dateTimeLoad">Datetime loadtime</param>
    /// <returns>Instance of ICompareDeviceNodeSelectionViewModel interface</returns>
    private ICompareDeviceNodeSelectionViewModel CreateCompareDeviceSelectionViewModel(IDeviceNodeModelHandler nodeModelHandler, DeviceScreenType deviceScreenType, INodeModelHandlerFactory deviceNodeModelhandlerFactory, bool canShowCheckbox, bool showParameter, DateTime dateTimeLoad, IDeviceSelectionNotificationCallback deviceSelectionNotificationCallback)
    {
        // check parameters
        if (nodeModelHandler == null)
        {
            // These checks repeat for each side, so a null CompareFrom or CompareTo handler on the
            // compare handler throws here, naming nodeModelHandler.
            throw new ArgumentNullException(nameof(nodeModelHandler));
        }

        if (deviceNodeModelhandlerFactory == null)
        {
            throw new ArgumentNullException(nameof(deviceNodeModelhandlerFactory));
        }

        return new CompareDeviceNodeSelectionViewModel(this.nodeSelectionListProvider, this.logger, nodeModelHandler, deviceScreenType, deviceNodeModelhandlerFactory, canShowCheckbox, showParameter, dateTimeLoad, deviceSelectionNotificationCallback, this.deviceconeConnectionStatusServiceAdministrator, this.eventAggregator);
    }
}
