/*
 * Backs a bulk-transfer checkbox attribute. Two commands, bound to the check and uncheck events,
 * each record the current Data as overruled and then tell an optional callback. Reading data goes
 * through the base class. The value read is passed to NotifyDataUpdated unless the UI flag service
 * reports a modification in progress. A null read becomes a failed result carrying an error
 * Status.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Command;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    public class IsMarkedForBulkTransferAttributeViewModel : OverruleDataAttributeViewModel,
        IIsMarkedForBulkTransferAttributeViewModel
    {
        #region Fields

        private readonly IIsMarkedForTransferCallback isMarkedForTransferCallback;
        private readonly ICommand isMarkedForTransferCheckedCommand;
        private readonly ICommand isMarkedForTransferUnCheckedCommand;
        /// <summary>
        /// Consulted on each GetDataAsync call; while it reports a modification in progress, the
        /// read is logged and NotifyDataUpdated is skipped.
        /// </summary>
        private readonly IModificationFromUiFlagService valueModificationFlagService;

        #endregion Fields

        #region Constructors

        public IsMarkedForBulkTransferAttributeViewModel(string name,
            IModificationFromUiFlagService valueModificationFlagService,
            AggregateAttributeViewModel aggregateVm, ILogger logger,
            IIsMarkedForTransferCallback isMarkedForTransferCallback,IEventAggregator eventAggregator)
            : base(name, aggregateVm, logger, eventAggregator)
        {
            this.valueModificationFlagService = valueModificationFlagService;

            this.isMarkedForTransferCallback = isMarkedForTransferCallback;

            // Task.Run moves each handler off the invoking thread; the command parameter is
            // ignored.
            isMarkedForTransferCheckedCommand = new CommonAsyncCommand(param => Task.Run(async () => await CheckedAsync().ConfigureAwait(false)));
            isMarkedForTransferUnCheckedCommand = new CommonAsyncCommand(param => Task.Run(async () => await UnCheckedAsync().ConfigureAwait(false)));
        }

        #endregion Constructors

        #region Properties

        public ICommand IsMarkedForTransferChecked => isMarkedForTransferCheckedCommand;

        public ICommand IsMarkedForTransferUnchecked => isMarkedForTransferUnCheckedCommand;

        #endregion Properties

        #region Methods

        private async Task CheckedAsync()
        {
            // Same two steps as UnCheckedAsync, and only the callback method differs. With a null
            // callback, only the cached Data and the overruled flag change.
            CachedLastData = Data;
            CachedIsDataOverruled = true;

            if (isMarkedForTransferCallback != null) await isMarkedForTransferCallback.ItemHasBeenCheckedAsync();
        }

        private async Task UnCheckedAsync()
        {
            CachedLastData = Data;
            CachedIsDataOverruled = true;

            if (isMarkedForTransferCallback != null) await isMarkedForTransferCallback.ItemHasBeenUnCheckedAsync();
        }

        public override async Task<Tuple<bool, object>> GetDataAsync(bool bRefresh = false)
        {
            var result = await base.GetDataAsync(bRefresh);

            // If the base read returns null while no modification is in progress, no notification
            // is sent.
            if (valueModificationFlagService.IsBeingModified())
                Logger.Log(new ParameterLogEntry(
                    GetType().Name + ": Ignoring Data PropertyChanged notification.Value is being modified.",
                    TraceEventType.Information));
            else if (result != null)
                NotifyDataUpdated(result.Item2);

            // Non-null results are rewrapped in a new tuple with the same two items; null becomes
            // (false, error Status), so callers never receive null.
            return result != null
                ? new Tuple<bool, object>(result.Item1, result.Item2)
                : new Tuple<bool, object>(false,
                    new Status("Error reading IsMarkedForBulkTransfer", StatusType.Error, false));
        }

        #endregion Methods
    }
}
