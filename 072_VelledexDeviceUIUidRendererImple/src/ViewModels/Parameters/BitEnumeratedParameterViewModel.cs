/*
 * Drives a parameter whose value is shown through a bit-enumerated item set. The constructor
 * registers the item set and Size for aggregation, builds the item set view model, and routes
 * property error notifications from the item set, Class and Size back to this instance. An edit
 * goes through AssessEditBehavior: it updates the UI modification flag, then runs the pre-edit
 * action if it has not run yet, and the outcome decides between re-reading the value and writing
 * it with the post-edit action. SetDisplayBit stores the chosen bit and passes it on to the item
 * set filter. Disposal unsubscribes and releases the attributes on a background task.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Attributes;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;
using IBitEnumeratedParameter = Velledex.DeviceUI.UidRenderer.Common.Interfaces.IBitEnumeratedParameter;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters
{
    public class BitEnumeratedParameterViewModel : ParameterViewModel, IBitEnumeratedParameter
    {
        public IAttributeViewModel BitEnumeratedItemSet { get; set; }

        public int DisplayBit => displayBit;

        private readonly object displayBitLocker = new object();

        private bool isDisposed;
        private int displayBit;

        public BitEnumeratedParameterViewModel(IAttributeViewModelFactoryRegistry attributeViewModelFactoryRegistry, IActionNotificationService hostActionNotificationService, IIsMarkedForTransferParameterHostCallback isMarkedForTransferParameterHostCallback, IParameterBase uid, bool shouldShowVerticalParameters, ILogger logger, IEventAggregator eventAggregator, bool isFromModifyCriticalParameterWindow)
            : base(attributeViewModelFactoryRegistry, hostActionNotificationService, isMarkedForTransferParameterHostCallback, uid, shouldShowVerticalParameters, logger, eventAggregator, isFromModifyCriticalParameterWindow)
        {
            // These names are appended to the aggregate view model's list before the item set view
            // model is built from that aggregate.
            var aggregateAttributes = new List<string> { nameof(BitEnumeratedItemSet), nameof(Size) };
            ParameterAggregateAttributeViewModel.AttributesToAggregate.AddRange(aggregateAttributes);

            var bitEnumeratedItemSet = new BitEnumeratedItemSetAttributeViewModel(ParameterAggregateAttributeViewModel, logger, eventAggregator);
            BitEnumeratedItemSet = bitEnumeratedItemSet;

            //subscribe to attribute notification of new attributes
            SetAttributeNotificationCallback();
            // Starts at -1, which SetDisplayBit can only produce again for bit values above
            // int.MaxValue.
            displayBit = -1;
        }

        private void SetAttributeNotificationCallback()
        {
            // Class and Size come from the base class and must already be set here, or the
            // assignment throws.
            BitEnumeratedItemSet.PropertyErrorNotificationCallback = this;
            Class.PropertyErrorNotificationCallback = this;
            Size.PropertyErrorNotificationCallback = this;
        }

        public override void AssessEditBehavior()
        {
            // The flag is raised only when the current value data differs from its cached copy.
            ValueModificationFromUiFlagService.SetModificationFlag(!Value.IsCurrentDataEqualToCache());
            Logger.Log(new RendererLogEntry.ParameterLogEntry($"{GetType().Name}: Set UI Modification flag to " + ValueModificationFromUiFlagService.IsBeingModified().ToString().ToUpper(), TraceEventType.Information));

            // The base edit handling runs only in write-as-one format; the pre-edit step below
            // runs in either case.
            if (InWriteAsOneFormat)
            {
                base.AssessEditBehavior();
            }

            if (!IsPreEditActionExecuted)
            {
                // The continuation is not awaited, so this method returns before the pre-edit
                // action finishes.
                InvokePreEditActionAsync().ContinueWith(HandlePreEditActionCompleted);
            }
        }

        private void HandlePreEditActionCompleted(IAsyncResult asyncResult)
        {
            try
            {
                base.OnInvokePreEditActionCompleted(asyncResult);

                // If the pre-edit action failed, the value data is re-read on a long-running task
                // instead of being written.
                if (!IsPreEditActionSuccessfullyExecuted)
                {
                    Task.Factory.StartNew(RefreshValueData, TaskCreationOptions.LongRunning);
                    Task.Yield();
                }
                else
                {
                    base.WriteValueWithInvokePostEditAction();
                }
            }
            catch (Exception exception)
            {
                Logger.Log(new LogEntry($"Failed to call EndInvokeActions for PreEdit Actions. Exception: {exception}", TraceEventType.Error));
            }
        }

        /// <summary>
        /// Adds the item set and Size to the attributes the base class subscribes to.
        /// </summary>
        protected override List<IAttributeViewModel> AddAdditionalAttributesSubscription()
        {
            return new List<IAttributeViewModel>
            {
                BitEnumeratedItemSet,
                Size
            };
        }

        protected override void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    // Fire-and-forget: base.Dispose runs before the attributes are unsubscribed
                    // and disposed.
                    _ = Task.Run(UnsubscribeAndDisposeAttributesAsync).ConfigureAwait(false);
                }

                isDisposed = true;
                base.Dispose(disposing);
            }
        }

        private async Task UnsubscribeAndDisposeAttributesAsync()
        {
            await UnsubscribeAsync();

#pragma warning disable S2551 // Shared resources should not be used for locking
            // Each attribute is nulled after disposal, so a repeated run skips it.
            lock (displayBitLocker)
            {
                if (BitEnumeratedItemSet != null)
                {
                    BitEnumeratedItemSet.Dispose();
                    BitEnumeratedItemSet = null;
                }

                if (Size != null)
                {
                    Size.Dispose();
                    Size = null;
                }

                if (Class != null)
                {
                    Class.Dispose();
                    Class = null;
                }
            }
#pragma warning restore S2551 // Shared resources should not be used for locking
        }

        [SuppressMessage(
           "Style",
           "CA1030:Use events where appropriate",
           Justification = "Bit enumerated parameters supported method of changing visual effect.")]
        public void SetDisplayBit(uint bitValue)
        {
            // The cast is unchecked, so 3 is stored as 3, while values above int.MaxValue wrap to
            // negative numbers.
            displayBit = (int)bitValue;

            // If the item set does not implement the filter interface, the bit is only stored.
            if (BitEnumeratedItemSet is IBitEnumeratedItemSetAttributeViewModelFilter bitEnumeratedItemSetViewModelFilter)
            {
                bitEnumeratedItemSetViewModelFilter.SetFilterDisplayBit(bitValue);
            }
        }
    }
}
