/*
 * Tracks scan progress for one device node by building a progress view model over the node's
 * online device view and reporting whether a scan is running. Track checks the node, skips nodes
 * whose data source is not online, and hands TrackScanAsync to an AsyncOperation executor.
 * TrackScanAsync creates the device view through the model factory and context, wraps it in a new
 * progress view model that also gets the event aggregator, and swaps it into the bound property.
 * Creation failures are logged, not thrown. IsInProgress and Dispose both act on whichever view
 * model was set last.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Models;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Async;
using Velledex.DeviceScreens.Common.Logging;
using Velledex.DeviceScreens.Interfaces;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Interfaces;
using Velledex.Utilities.Common.ViewModels;

namespace Velledex.DeviceScreens.Common.ScanDevice
{
    public class ScanDeviceProgressTracker : BaseViewModel, IScanDeviceProgressTracker, IDisposable
    {
        #region Public Properties

        /// <summary>
        /// The setter has no equality check, so every assignment raises PropertyChanged, even when
        /// the same instance is assigned again.
        /// </summary>
        public IScanDeviceProgressViewModel ScanDeviceProgressViewModel
        {
            get => _scanDeviceProgressViewModel;
            set
            {
                _scanDeviceProgressViewModel = value;
                OnPropertyChanged(nameof(ScanDeviceProgressViewModel));
            }
        }

        #endregion

        #region Ctor

        /// <summary>
        /// Initialize the ScanDeviceProgressTracker
        /// </summary>
        /// <param name="modelFactory">Needed to create View and Model instances</param>
        /// <param name="modelContext">Needed to create View and Model instances</param>
        /// <param name="logger">Needed to log messages</param>
        /// <param name="eventAggregator">Needed to subscribe to IScanProgress</param>
        /// <exception cref="ArgumentNullException"></exception>
        public ScanDeviceProgressTracker(IModelFactory modelFactory,
            IModelContext modelContext,
            ILogger logger,
            IEventAggregator eventAggregator) : base(logger)
        {
            if (modelFactory is null)
                throw new ArgumentNullException(nameof(modelFactory));

            if (modelContext is null)
                throw new ArgumentNullException(nameof(modelContext));

            if (logger is null)
                throw new ArgumentNullException(nameof(logger));

            if (eventAggregator is null)
                throw new ArgumentException(nameof(eventAggregator));

            _logger = logger;
            _modelContext = modelContext;
            _modelFactory = modelFactory;
            _messageEventAggregator = eventAggregator;
            // Every Track call on this instance goes through this one executor, which is given the
            // same logger as the tracker.
            _nodeDetailsAsyncExecutor = new AsyncOperation(logger);
        }

        #endregion

        #region Public methods

        public void Track(INodeDetails nodeDetails)
        {
            if (nodeDetails is null)
                throw new ArgumentNullException(nameof(nodeDetails));

            // For any data source other than Online, the current view model, if any, stays
            // unchanged.
            if (nodeDetails.NodeViewDataSource is not ViewDataSource.Online)
            {
                _logger.Log(new DeviceScreenLogEntry("[ScanDeviceProgress] ViewDataSource is not Online. ScanDeviceProgressViewModel cannot be created", System.Diagnostics.TraceEventType.Information));
                return;
            }

            // The work is passed as a lambda, so the executor decides when TrackScanAsync runs.
            // Whether the property has been replaced by the time Track returns depends on that
            // executor.
            _nodeDetailsAsyncExecutor.Execute(() => TrackScanAsync(nodeDetails));
        }

        private Task TrackScanAsync(INodeDetails nodeDetails)
        {
            try
            {
                // The `as` cast yields null when the created view is not IScannable, and that null
                // is passed on to the new view model. The field is overwritten on each call, so it
                // holds the view for the most recent node.
                _scannable = _modelFactory.Create<IOnlineDeviceView, DeviceSpecifier>(new DeviceSpecifier(nodeDetails.NodeSystemId), _modelContext) as IScannable;
                // Replacing the view model raises PropertyChanged, and the previous instance is
                // disposed once it has been replaced.
                var previousViewModel = ScanDeviceProgressViewModel;
                ScanDeviceProgressViewModel = new ScanDeviceProgressViewModel(_scannable, _logger, _messageEventAggregator);
                // The old instance is disposed only after the swap, so the property never holds a
                // disposed instance.
                previousViewModel?.Dispose();

                _logger.Log(new DeviceScreenLogEntry($"[ScanDeviceProgress] ScanDeviceProgressViewModel created with ScannableView: {_scannable}", TraceEventType.Information));
            }
            catch (Exception ex)
            {
                // An exception from the factory or the view model constructor leaves the previous
                // view model in place. Only a failure while disposing the old one happens after
                // the new one is already set.
                var logEntry = new DeviceScreenLogEntry("[ScanDeviceProgress] Failed to create ScanDeviceProgressViewModel", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                _logger.Log(logEntry);
            }

            // All the work above runs synchronously, so a completed task is returned to fit the
            // executor's Task-returning delegate.
            return Task.CompletedTask;
        }

        public bool IsInProgress()
        {
            // `is true` turns both a missing view model and a false flag into false.
            return ScanDeviceProgressViewModel?.IsInProgress is true;
        }

        #endregion Public methods

        #region Dispose pattern

        /// <summary>
        /// Nothing else in this class calls Dispose(bool), and the class has no finalizer, so
        /// isDisposing is always true.
        /// </summary>
        public virtual void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool isDisposing)
        {
            // Repeat calls return here, so the current view model is disposed from this path at
            // most once.
            if (_isDisposed)
                return;
            if (isDisposing)
            {
                // Only the latest view model is disposed here; one replaced by an earlier Track
                // call was disposed when it was replaced.
                ScanDeviceProgressViewModel?.Dispose();
            }
            _isDisposed = true;
        }

        #endregion Dispose pattern

        #region Private data members

        private IScannable _scannable;

        private readonly ILogger _logger;
        private readonly IModelContext _modelContext;
        private readonly IModelFactory _modelFactory;
        private readonly IEventAggregator _messageEventAggregator;

        private bool _isDisposed;

        private readonly IAsyncOperation _nodeDetailsAsyncExecutor;
        private IScanDeviceProgressViewModel _scanDeviceProgressViewModel;
        #endregion
    }
}
