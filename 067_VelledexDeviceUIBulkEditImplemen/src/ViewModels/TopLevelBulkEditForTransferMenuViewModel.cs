/*
 * Bulk-edit menu view model for parameters marked for transfer. On initialization it asks the list
 * provider for the for-transfer parameters, builds view models for them, and initializes them on a
 * thread-pool task, reporting the outcome as a Status. It also serves as the callback for a
 * parameter's marked-for-transfer checkbox: checking adds the parameter's view model to the bulk
 * edit, and unchecking removes it by reference id.
 */
using Velledex.DeviceUI.BulkEdit.Implementation.BulkEditLogEntry;
using Velledex.DeviceUI.BulkEdit.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Velledex.DeviceUI.BulkEdit.Implementation.ViewModels
{
    /// <summary>
    /// Relies on the base class for Logger, NodeBrowsePath, GetParameterViewModel and the add and
    /// remove bulk-edit operations, and keeps no state of its own.
    /// </summary>
    public class TopLevelBulkEditForTransferMenuViewModel : TopLevelBulkEditMenuViewModel,
        IIsMarkedForTransferParameterHostCallback
    {
        /// <summary>
        /// All dependencies go to the base constructor unchanged.
        /// </summary>
        public TopLevelBulkEditForTransferMenuViewModel(
            IBulkEditParameterViewModelFactory bulkEditParameterViewModelFactory,
            IBulkEditParameterViewModelListProvider bulkEditParameterViewModelListProvider,
            IBulkEditHostCallback hostCallback, CCS.Common.Logging.Interfaces.ILogger logger) :
            base(bulkEditParameterViewModelFactory, bulkEditParameterViewModelListProvider, hostCallback, logger)
        {
        }

        public override async Task<CCS.Common.Status.Status> InitializeAsync()
        {
            try
            {
                Logger.Log(new BulkEditForTransferLogEntry("Started initializing for transfer parameters.",
                    new List<string> {"Initialize"}, TraceEventType.Information));

                // A null list and an empty list take different paths. Null only logs "No
                // parameters for Transfer found". An empty list passes the null check, but with
                // Count 0 isTabEnabled is false, so no view models are created. Both cases end in
                // the success Status below.
                var parameters = BulkEditParameterViewModelListProvider.GetForTransferParameters();

                //If we have no parameters, we don't need to create/notify etc.
                if (parameters != null)
                {
                    Logger.Log(new BulkEditForTransferLogEntry(
                        $"Retrieved ForTransfer parameters from BulkEditParameterViewModelListProvider\n\nParameter Count: {parameters.Count}",
                        new List<string> {"Initialize"}, TraceEventType.Information));

                    var isTabEnabled = parameters.Count > 0;
                    Logger.Log(new BulkEditForTransferLogEntry(
                        $"Notify host to enable/disable For Transfer Tab.\nIs Tab Enabled? {isTabEnabled}",
                        new List<string> {"Initialize"}, TraceEventType.Information));

                    if (isTabEnabled)
                    {
                        // View models are created and assigned before the initialization call, so
                        // that step has parameters to work on.
                        await CreateAndAssignParameters(parameters);
                        Logger.Log(new BulkEditForTransferLogEntry("ViewModels for parameters in For Transfer tab created.",
                            new List<string> {"Initialize"}, TraceEventType.Information));

                        //Initialize all parameters.
                        var initializeStatus = await Task.Run(async () => await InitializeParametersAsync().ConfigureAwait(false));

                        Logger.Log(new BulkEditForTransferLogEntry(
                            "Parameters in For Transfer tab Initialized and Subscribed asynchronously.",
                            new List<string> {"Initialize"}, TraceEventType.Information));

                        // The status from parameter initialization is passed through, so a failure
                        // there reaches the caller instead of the default success.
                        return initializeStatus;
                    }
                }
                else
                {
                    Logger.Log(new BulkEditForTransferLogEntry("No parameters for Transfer found.",
                        new List<string> {"Initialize"}, TraceEventType.Information));
                }

                // A successful Status is returned, including when no parameters were found.
                return new CCS.Common.Status.Status(null, CCS.Common.Status.StatusType.Success, true);
            }
            catch (Exception e)
            {
                // Any exception from the provider, view model creation or parameter initialization
                // is converted into an Error status holding the exception, rather than being
                // rethrown. The same exception is attached to the log entry under "Exception".
                var status = new CCS.Common.Status.Status(e, CCS.Common.Status.StatusType.Error, false);
                var entry =
                    new BulkEditForTransferLogEntry("An exception occurred while initializing for transfer parameters.",
                        new List<string> {"Initialize"}, TraceEventType.Error);
                entry.ExtendedProperties.Add("Exception", e);
                Logger.Log(entry);
                return status;
            }
        }

        public async Task ParameterMarkedForEditCheckedAsync(IParameterViewModel parameter)
        {
            // The view model is resolved from the parameter first, because the base add operation
            // takes a view model rather than the parameter itself.
            var viewModel = GetParameterViewModel(parameter);
            Logger.Log(new BulkEditMenuLogEntry(
                "Parameter Marked For Transfer:\n\n\tNode BrowsePath: " + NodeBrowsePath + "\n\tReferenceId: " +
                parameter.ParameterReferenceId
                + "\n\tLabel: " + parameter.Label + "\n\tBrowseName: " + parameter.BrowseName,
                new List<string> {nameof(ParameterMarkedForEditCheckedAsync), nameof(TopLevelBulkEditForTransferMenuViewModel)},
                TraceEventType.Information));

            // ConfigureAwait(true) resumes on the captured context, while the uncheck handler
            // resumes with ConfigureAwait(false).
            await base.AddBulkEditParameter(viewModel).ConfigureAwait(true);
        }

        public async Task ParameterMarkedForEditUncheckedAsync(IParameterViewModel parameter)
        {
            Logger.Log(new BulkEditMenuLogEntry(
                "Parameter UnMarked For Transfer:\n\n\tNode BrowsePath: " + NodeBrowsePath + "\n\tReferenceId: " +
                parameter.ParameterReferenceId
                + "\n\tLabel: " + parameter.Label + "\n\tBrowseName: " + parameter.BrowseName,
                new List<string> {nameof(ParameterMarkedForEditUncheckedAsync), nameof(TopLevelBulkEditForTransferMenuViewModel)},
                TraceEventType.Information));

            // Removal is keyed only by ParameterReferenceId, so no view model lookup is needed
            // here.
            await base.RemoveBulkEditParameter(parameter.ParameterReferenceId).ConfigureAwait(false);
        }
    }
}
