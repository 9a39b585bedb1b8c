/*
 * Adds a bit-enumerated attribute to a parameter view model and runs that parameter's edit flow.
 * The constructor registers the BitEnumeratedItem name with the aggregate attribute view model,
 * wraps it in a facade and routes its error notifications back to this instance, and
 * AddAdditionalAttributesSubscription hands it to the base class's subscriptions.
 * AssessEditBehavior sets the UI modification flag, then runs pre-edit actions asynchronously and
 * either writes the value or refreshes it. Dispose tears the attribute down in the background and
 * runs its body only on the first call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters
{
    public class BitParameterViewModel : ParameterViewModel, IBitParameterViewModel
    {
        #region Properties

        public IAttributeViewModel BitEnumeratedItem
        {
            get => bitEnumeratedItem;

            set => bitEnumeratedItem = value;
        }

        #endregion

        #region Constructor

        public BitParameterViewModel(IAttributeViewModelFactoryRegistry attributeViewModelFactoryRegistry,
            IActionNotificationService hostActionNotificationService, IIsMarkedForTransferParameterHostCallback isMarkedForTransferParameterHostCallback,
            IParameterBase uid, bool shouldShowVerticalParameters, ILogger logger, IEventAggregator eventAggregator,
            bool isFromModifyCriticalParameterWindow)
            : base(attributeViewModelFactoryRegistry, hostActionNotificationService, isMarkedForTransferParameterHostCallback,
                   uid, shouldShowVerticalParameters, logger, eventAggregator, isFromModifyCriticalParameterWindow)
        {
            // The facade below is created with this same name and the aggregate view model, so the
            // name is added to the aggregate's list first.
            ParameterAggregateAttributeViewModel.AttributesToAggregate.AddRange(new List<string>
            {
                nameof(BitEnumeratedItem)
            });

            BitEnumeratedItem = new AttributeViewModelFacade(nameof(BitEnumeratedItem), ParameterAggregateAttributeViewModel, logger, eventAggregator);

            this.subscribe();
        }

        private void subscribe()
        {
            // Property errors raised by the bit-enumerated attribute are reported to this
            // instance.
            BitEnumeratedItem.PropertyErrorNotificationCallback = this;
        }

        #endregion

        #region Abstracts Impl

        public override void AssessEditBehavior()
        {
            // The flag is true exactly when the current data differs from the cached data, for
            // example after a bit is changed in the UI but not yet written.
            ValueModificationFromUiFlagService.SetModificationFlag(!Value.IsCurrentDataEqualToCache());
            Logger.Log(new RendererLogEntry.ParameterLogEntry($"{GetType().Name}: Set UI Modification flag to {ValueModificationFromUiFlagService.IsBeingModified().ToString().ToUpper()}", System.Diagnostics.TraceEventType.Information));

            // In write-as-one format the base edit handling also runs before pre-edit actions are
            // considered.
            if (InWriteAsOneFormat)
            {
                base.AssessEditBehavior();
            }

            // Pre-edit actions start only while none have run yet, and InvokePreEditActions runs
            // as an unconditional continuation, so it also runs when the pre-edit task faults or
            // is cancelled.
            if (!IsPreEditActionExecuted)
            {
                InvokePreEditActionAsync().ContinueWith(InvokePreEditActions);
            }
        }

        private void InvokePreEditActions(Task task)
        {
            try
            {
                // On success the value is written together with its post-edit actions; otherwise
                // the base refresh reloads the value data on a long-running task.
                if (IsPreEditActionSuccessfullyExecuted)
                {
                    WriteValueWithInvokePostEditAction();
                }
                else
                {
                    Task.Factory.StartNew(() => base.RefreshValueData(), TaskCreationOptions.LongRunning);
                    Task.Yield();
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged instead of rethrown, because the task returned by
                // ContinueWith is not observed by any caller.
                Logger.Log(new LogEntry($"Failed to call EndInvokeActions for PreEdit Actions. Exception: {e}", System.Diagnostics.TraceEventType.Error));
            }
        }

        protected override void Dispose(bool disposing)
        {
            // shouldUnsubscribe records that disposal has already run, so repeated calls return
            // early and base.Dispose runs once.
            if (shouldUnsubscribe)
            {
                return;
            }

            if (disposing)
            {
                // Unsubscribing and disposing BitEnumeratedItem run in the background without
                // being awaited, so Dispose returns before they finish.
                Task.Run(() => this.UnsubscribeAndDisposeAsync()).ConfigureAwait(false);
            }

            shouldUnsubscribe = true;

            base.Dispose(disposing);
        }

        protected override List<IAttributeViewModel> AddAdditionalAttributesSubscription()
        {
            // Lets the base class subscribe to BitEnumeratedItem alongside its own attributes.
            return new List<IAttributeViewModel> { BitEnumeratedItem };
        }

        private async Task UnsubscribeAndDisposeAsync()
        {
            await UnsubscribeAsync();
            BitEnumeratedItem.Dispose();
        }

        #endregion

        #region Fields

        private IAttributeViewModel bitEnumeratedItem;
        private bool shouldUnsubscribe;

        #endregion
    }
}
