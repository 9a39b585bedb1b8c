/*
 * Loads the Other Parameters tab of the bulk-edit menu. InitializeAsync marks the item busy and
 * asks the list provider for the other parameters. When at least one is found, it builds their
 * view models through the base class, then runs the base class's parameter initialization on a
 * thread-pool thread. Each step is logged, and exceptions are caught and returned as a failed
 * Status instead of being thrown.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.BulkEdit.Implementation.BulkEditLogEntry;
using Velledex.DeviceUI.BulkEdit.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Velledex.DeviceUI.BulkEdit.Implementation.ViewModels
{
    /// <inheritdoc/>
    public class TopLevelBulkEditOtherParametersMenuViewModel : TopLevelBulkEditMenuViewModel
    {
        /// <inheritdoc/>
        public TopLevelBulkEditOtherParametersMenuViewModel(
            IBulkEditParameterViewModelFactory bulkEditParameterViewModelFactory,
            IBulkEditParameterViewModelListProvider bulkEditParameterViewModelListProvider,
            IBulkEditHostCallback hostCallback,
            ILogger logger) :
            base(
            bulkEditParameterViewModelFactory,
            bulkEditParameterViewModelListProvider,
            hostCallback,
            logger)
        {
        }

        /// <summary>
        /// Initializes the Other Parameters tab.
        /// </summary>
        public override async Task<Status> InitializeAsync()
        {
            try
            {
                // Every Status built here has type Error; only the success flag and the exception
                // tell a good result from a bad one.
                Status status(bool success, Exception? ex)
                    => new Status(ex, Velledex.CCS.Common.Status.StatusType.Error, success);

                Logger.Log(new BulkEditOtherParametersLogEntry("Started initializing for other parameters.", new() { "Initialize" }, TraceEventType.Information));

                // Update state to Busy
                UpdateState(ItemState.BusyOperation);

                // Get the list of parameters for the off-line device and are to be shown in the Other Parameters tab
                var otherParameters = BulkEditParameterViewModelListProvider.GetOtherParameters();

                // A null list ends the same way as an empty one: nothing is created and a
                // successful Status is returned.
                if (otherParameters == null)
                {
                    Logger.Log(new BulkEditOtherParametersLogEntry("No other parameters found.", new() { "Initialize" }, TraceEventType.Information));
                }
                else
                {
                    Logger.Log(new BulkEditOtherParametersLogEntry($"Retrieved Other parameters from BulkEditParameterViewModelListProvider\n\nParameter Count: {otherParameters.Count}", new() { "Initialize" }, TraceEventType.Information));

                    // The tab counts as having content only with at least one parameter, so a
                    // count of 0 skips creation and falls through to the success return.
                    var result = otherParameters.Count > 0;

                    Logger.Log(new BulkEditOtherParametersLogEntry($"Notify host to enable/disable For Transfer Tab.\nIs Tab Enabled? {result}", new() { "Initialize" }, TraceEventType.Information));

                    if (result)
                    {
                        // View models are created and assigned before the background
                        // initialization starts, so that step always follows this one.
                        await CreateAndAssignParameters(otherParameters);

                        Logger.Log(new BulkEditOtherParametersLogEntry("ViewModels for parameters in Other Paramaters tab created.", new() { "Initialize" }, TraceEventType.Information));

                        // InitializeParametersAsync will be run on a background thread to allow the UI thread to remain responsive.
                        var initializeStatus = await Task.Run(InitializeParametersInBackgroundAsync);

                        Logger.Log(new BulkEditOtherParametersLogEntry("Parameiters in Other Parameters tab Initialized and Subscribed asynchronously.", new() { "Initialize" }, TraceEventType.Information));

                        // The background step's Status is passed back unchanged, so a failure it
                        // reports reaches the caller as is.
                        return initializeStatus;
                    }
                }

                return status(true, null);
            }
            catch (Exception ex)
            {
                // The local function from the try block is out of scope here, so it is declared
                // again.
                Status status(bool success, Exception? ex)
                    => new Status(ex, Velledex.CCS.Common.Status.StatusType.Error, success);

                var retVal = status(false, ex);

                var logEntry = new BulkEditOtherParametersLogEntry("An exception occurred while initializing other parameters.", new() { "Initialize" }, TraceEventType.Error);
                // The exception is attached as an extended property so the log entry carries it
                // with the message.
                logEntry.ExtendedProperties.Add("Exception", ex);
                Logger.Log(logEntry);
                return retVal;
            }
        }

        private async Task<Status> InitializeParametersInBackgroundAsync()
        {
            // ConfigureAwait(false) lets the continuation run without returning to the captured
            // context.
            return await InitializeParametersAsync().ConfigureAwait(false);
        }
    }
}
