using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.BulkEdit.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Velledex.DeviceUI.BulkEdit.Implementation.ViewModels
{
    #region Classes

    /// <summary>
    /// View model which holds the details of the parameters that are a part of the Bulk Edit.
    /// </summary>
    public class BulkEditParameterViewModel : BaseViewModel, IBulkEditParameterViewModel, ISubscribable, IItemViewModelDataInitialization, IDisposable, IDynamicItem
    {
        #region Private Fields

        /// <summary>
        /// This field holds the value for the IParameterViewModel of the item in an UIDF Page.
        /// </summary>
        private readonly IParameterViewModel parameterRendererViewModel;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Gives access to the IParameterViewModel of the item in an UIDF Page.
        /// </summary>
        public IParameterViewModel ParameterRendererViewModel
        {
            get
            {
                return this.parameterRendererViewModel;
            }
        }

        #endregion Public Properties

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BulkEditParameterViewModel"/> class.
        /// </summary>
        /// <param name="parameterRendererViewModel">The UIDF ParameterViewModel.</param>
        /// <param name="logger">Instance of Logger class.</param>
        public BulkEditParameterViewModel(IParameterViewModel parameterRendererViewModel, ILogger logger) : base(logger)
        {
            // The wrapped view model can never be null after construction, so every later member
            // can use it without a null check.
            this.parameterRendererViewModel = parameterRendererViewModel ?? throw new ArgumentNullException(nameof(parameterRendererViewModel));
        }

        #endregion Constructor

        #region Disposing

        /// <summary>
        /// Method to implement dispose pattern required by the <see cref="IDisposable"/> interface.
        /// </summary>
        public void Dispose()
        {
            // This instance owns the wrapped view model and disposes it. Nothing guards against
            // repeat calls, so calling Dispose twice disposes the inner view model twice.
            this.Dispose(true);
        }

        #endregion Disposing

        #region Public Methods

        #region IItemViewModelDataInitialization implementations

        /// <summary>
        /// Method to initialize the data of this instance and sub instances owned by the current instance.
        /// </summary>
        /// <returns>A task which provides the status of the initialization.</returns>
        public async Task<Status> InitializeDataAsync()
        {
            try
            {
                // An exception from the wrapped view model is logged and reported as a failed
                // status rather than thrown. The inner status is not passed back to the caller.
                Status status = await this.ParameterRendererViewModel.InitializeDataAsync();
            }
            catch (Exception ex)
            {
                var logEntry = new LogEntry("An exception occurred while processing TopLevelBulkEdit InitializeDataAsync", new List<string> { "BulkEditUidRenderer" }, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(logEntry);
                // The third Status argument is false on this path and true on the normal path, so
                // callers can tell the two results apart by that value.
                return new Status(null, StatusType.Failure, false);
            }

            return new Status(null, StatusType.Failure, true);
        }

        /// <summary>
        /// Asynchronous - Method used to initiate the subscription.
        /// </summary>
        /// <returns>Returns the status of the operation.</returns>
        public async Task<Status> InitiateSubscriptionAsync()
        {
            try
            {
                // An exception from the inner call is caught below. If the inner call returns a
                // null task, awaiting it throws, and that also ends as a failed status.
                Task<Status> task = this.ParameterRendererViewModel?.InitiateSubscriptionAsync();
                var status = await task;                
            }
            catch (Exception ex)
            {
                var logEntry = new LogEntry("An exception occurred while processing BulkEditParameterViewModel BeginInitiateSubscription!", new List<string> { "BulkEditUidRenderer" }, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(logEntry);
                return new Status(null, StatusType.Failure, false);
            }

            return new Status(null, StatusType.Failure, true);
        }

        /// <summary>
        /// This method unsubscribes the top level view into the UID File and will be called when that view is deactivated.
        /// </summary>
        /// <returns>Returns the status of the operation.</returns>
        public Task<Status> UnsubscribeAsync()
        {
            Task<Status> task = null;
            Status status = null;

            try
            {
                // Only exceptions raised while the inner call starts are caught here. A fault
                // inside the returned task reaches the caller without being logged.
                task = this.ParameterRendererViewModel?.UnsubscribeAsync();
            }
            catch (Exception ex)
            {
                var logEntry = new LogEntry("An exception occurred while unsubscribing!", new List<string> { "BulkEditUidRenderer" }, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(logEntry);
                status = new Status(null, StatusType.Failure, false);
                return Task.FromResult(status);
            }

            // The inner task is returned as it is, so its status and any fault come straight from
            // the wrapped view model.
            return task;
        }

        #endregion IItemViewModelDataInitialization implementations

        #region EndInitiateSubscription

        /// <summary>
        /// Method to be called at end of iteration of InitiateSubscription in ISubscribable.
        /// </summary>
        /// <param name="ar">IAsyncResult.</param>
        /// <returns>Status of the operation.</returns>
        public Status EndInitiateSubscription(IAsyncResult ar)
        {
            Status status;
            try
            {
                // An IAsyncResult that is not an AsyncResult<Status> makes this cast throw. That
                // exception and any exception from EndInvoke end as a failed status, so this
                // method does not throw.
                status = ((AsyncResult<Status>)ar).EndInvoke();
            }
            catch (Exception ex)
            {
                var logEntry = new LogEntry("An exception occurred while processing BulkEditParameterViewModel EndInitiateSubscription", new List<string>
                { "BulkEditUidRenderer" }, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(logEntry);
                status = new Status(null, StatusType.Failure, false);
            }

            return status;
        }
        #endregion EndInitiateSubscription

        #region IDynamicItem

        /// <summary>
        /// Refreshes the state of the underlying parameter view model if it is a dynamic item.
        /// </summary>
        public void RefreshState()
        {
            // A view model that is not an IDynamicItem is skipped silently, so refreshing is
            // always safe to call.
            if (ParameterRendererViewModel is IDynamicItem dynamicItem)
            {
                dynamicItem.RefreshState();
            }
        }

        /// <summary>
        /// Resets the flags of the underlying parameter view model if it is a dynamic item.
        /// </summary>
        public void ResetFlags()
        {
            // As with RefreshState, a view model that is not an IDynamicItem is left untouched.
            if (ParameterRendererViewModel is IDynamicItem dynamicItem)
            {
                dynamicItem.ResetFlags();
            }
        }
        #endregion IDynamicItem


        #endregion Public Methods

        #region Private  Methods

        /// <summary>
        /// Dispose this instance.
        /// </summary>
        /// <param name="disposing">If true then IDisposable objects will be cleaned up.</param>
        private void Dispose(bool disposing)
        {
            // This check always passes because the constructor rejects null.
            if (this.parameterRendererViewModel != null)
            {
                // Only Dispose() calls this method and it always passes true.
                if (true == disposing)
                {
                    this.parameterRendererViewModel.Dispose();
                }
            }
        }
        #endregion Private Methods
    }

    #endregion Classes
}
