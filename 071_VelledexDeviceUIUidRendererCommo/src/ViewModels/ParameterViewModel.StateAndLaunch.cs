/*
 * Tracks a parameter's edit and error state, sizes it from its span counts, and opens one
 * write-as-one window at a time. Notify asks the other members of the matching group whether they
 * are modified, stores the answer in IsMatchingGroupModified, and then calls
 * ProcessParameterState. ProcessParameterState turns that flag, IsParameterValueModified and
 * IsValueFrozen into a ParameterStatus state and raises a property change. SetErrorState stores a
 * new error state and passes changes on to the parent through ErrorCallback. Launch sets a flag
 * that Callback clears, and BeginInitializeValue completes at once with a Failure status that
 * EndInitializeValue returns.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    public abstract partial class ParameterViewModel : ItemViewModel, IParameterViewModel
    {
        #region Private Methods

        /// <summary>
        /// Notify passes IsParameterValueModified as isLoadForModified. When ParameterStatus is
        /// null the method returns at once and raises no property change.
        /// </summary>
        private void ProcessParameterState(bool isLoadForModified)
        {
            if (ParameterStatus == null)
            {
                return;
            }

            // Priority order: a modified-load path first, then a sibling edit (MatchChanged), then
            // a plain refresh only when IsValueFrozen() is false. Reordering changes which state wins when
            // several apply.
            if (isLoadForModified)
            {
                // A frozen value sets the status back to Ready with the value's secondary quality
                // and the value itself. An unfrozen value is marked Changed, and only its
                // secondary quality is copied.
                if (IsValueFrozen())
                {
                    ParameterStatus.SetState(ParameterStateEnum.Ready, Value.DataQuality.GetSecondaryQuality(), Value);
                }
                else
                {
                    ParameterStatus.SetState(ParameterStateEnum.Changed);
                    ParameterStatus.SetSecondaryQuality(Value.DataQuality.GetSecondaryQuality());
                }
            }
            else if (IsMatchingGroupModified)
            {
                ParameterStatus.SetState(ParameterStateEnum.MatchChanged);
            }
            else if (!IsValueFrozen())
            {
                // The refresh reads Value under _mutualExclusive and is skipped while Value is
                // null. The modified flag passed on is true when this parameter or any group
                // member is modified.
                lock (_mutualExclusive)
                {
                    if (Value != null)
                    {
                        ParameterStatus.RefreshState(Value, IsParameterValueModified || IsMatchingGroupModified);
                    }
                }
            }

            // This is raised for every non-null ParameterStatus, even when no branch changed the
            // state, as with a frozen value and no pending change.
            RaisePropertyChange();
        }

        #endregion

        #region Public Methods

        //update error state in Item View Model and add error to renderer log
        public override void SetErrorState(ErrorState errorState, bool willNotify = true)
        {
            // Every state other than NoError is logged on entry, even when it equals the current
            // state or willNotify is false.
            if (errorState != ErrorState.NoError)
            {
                //log error
                var logEntry = new RendererLogEntry.ParameterLogEntry($"\"{Label}\" Parameter updated error state from {ErrorState} to {errorState}. WillNotifyCallback? {willNotify}", new List<string> { nameof(ErrorCallback.OnErrorNotify) }, TraceEventType.Error);
                Logger.Log(logEntry);
            }

            // With willNotify false the state is stored but the parent is not notified.
            if (!willNotify)
            {
                ErrorState = errorState;
                return;
            }

            // Setting the same state again does nothing, so the parent gets one notification per
            // change and not one per call.
            if (ErrorState == errorState) return;

            ErrorState = errorState;

            // ErrorState has already been updated at this point, so a missing callback only drops
            // the notification and logs a warning.
            if (ErrorCallback == null)
            {
                Logger.Log(new RendererLogEntry.ParameterLogEntry($"ErrorCallback for Parameter {Label} is null", new List<string> { BrowsePath }, TraceEventType.Warning));
                return;
            }

            // Only Warning is held back. A change to NoError or to any other error state reaches
            // the parent through OnErrorNotify, with this parameter as the sender.
            if (errorState == ErrorState.Warning) return;

            var errorLogEntry = new RendererLogEntry.ParameterLogEntry($"\"{Label}\" Parameter was notified with an error. Will bubble up error through callback.", new List<string> { nameof(ErrorCallback.OnErrorNotify) }, TraceEventType.Error);
            Logger.Log(errorLogEntry);
            ErrorCallback.OnErrorNotify(new List<ErrorState> { errorState }, this);
        }

        /// <summary>
        /// This does nothing in this class; derived classes may override it.
        /// </summary>
        public virtual void UpdateState(ActionId actionId, ActionStateEnum actionState, ActionTypeEnum actionType, object clientState)
        {
        }

        public override void CalculateSize()
        {
            // Heights follow YSpanCount and widths follow XSpanCount. For example, YSpanCount 2
            // and MinimumFieldHeight 30 give MinHeight 60, and a MaximumSpanMultiplier of 3 then
            // gives MaxHeight 180. Convert.ToUInt32 throws for a negative or too large product.
            MinHeight = Convert.ToUInt32(YSpanCount * LayoutRule.MinimumFieldHeight);
            MaxHeight = Convert.ToUInt32(MinHeight * LayoutRule.MaximumSpanMultiplier);

            MinWidth = Convert.ToUInt32(XSpanCount * LayoutRule.MinimumColumnWidthSpan);
            // MaxWidth comes from the canvas column width, not from a multiple of MinWidth.
            MaxWidth = Convert.ToUInt32(XSpanCount * LayoutRule.MinimumCanvasColumnWidthSpan);
        }

        /// <summary>
        /// Only one write-as-one window can be open at a time. The flag is set before the
        /// asynchronous call and cleared only in Callback. Exceptions are logged and not rethrown.
        /// </summary>
        public void Launch()
        {
            try
            {
                if (SubWindowLaunchNotificationCallback == null)
                {
                    return;
                }

                if (IsWriteAsOneWindowAlreadyLaunched)
                {
                    return;
                }

                // The flag is set before BeginInvoke, so a second Launch made while the window is
                // open returns early.
                IsWriteAsOneWindowAlreadyLaunched = true;
                var writeAsOneSpecifier = new WriteAsOneSpecifier(UidNode, this, RendererBehavior);
                SubWindowLaunchNotificationCallback.BeginInvokeWriteAsOneWindow(writeAsOneSpecifier, Callback, null);
            }
            catch (Exception exception)
            {
                var logEntry =
                    new RendererLogEntry.ParameterLogEntry("Error encountered while launching Write-As-One window", new List<string> { BrowsePath },
                        TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                Logger.Log(logEntry);
            }
        }

        /// <summary>
        /// This runs when the window call completes. It clears the flag before EndInvoke, so a
        /// later Launch can open a window again even if EndInvoke throws.
        /// </summary>
        private void Callback(IAsyncResult ar)
        {
            #region Method Variable Declaration

            #endregion

            #region Method Implementation

            IsWriteAsOneWindowAlreadyLaunched = false;
            SubWindowLaunchNotificationCallback.EndInvokeWriteAsOneWindow(ar);

            #endregion
        }

        /// <summary>
        /// Holds _matchingGroupLock for the whole recompute, so concurrent notifications from linked parameters
        /// cannot interleave their reset of IsMatchingGroupModified with another's state evaluation. IsMatchingGroupModified is cleared first
        /// and is true afterwards only if another group member reports IsModified while an edit is
        /// in progress.
        /// </summary>
        public void Notify(IParameterViewModel parameterViewModel, bool isEditInProgress)
        {
            lock (_matchingGroupLock)
            {
                IsMatchingGroupModified = false;

                // With no edit in progress the group is not queried, and IsMatchingGroupModified
                // stays false for the state evaluation below.
                if (isEditInProgress)
                {
                    lock (_writeAsOneParametersLock)
                    {
                        if (WriteAsOneItems != null)
                        {
                            // Iterates a snapshot (ToList) taken under _writeAsOneParametersLock, so the group list may
                            // be replaced or changed elsewhere without breaking this loop. Null
                            // entries, failed lookups and this parameter's own node are skipped.
                            foreach (var matchingGroup in WriteAsOneItems.ToList())
                            {
                                if (matchingGroup != null && matchingGroup.Status != null && matchingGroup.Status.IsSuccessful && matchingGroup.Data != null && matchingGroup.Data != UidNode)
                                {
                                    // A one-off attribute view model is built over the other
                                    // member's node to read its IsModified attribute.
                                    var isModified = new AggregateAttributeViewModel(matchingGroup.Data, new List<string> { nameof(IsModified) });
                                    var modifiedAttributeViewModel = new AttributeViewModelFacade(nameof(IsModified), isModified, Logger, EventAggregator);
                                    // The fetch is waited on before Data is read, off the caller's
                                    // context so a wait on the UI thread cannot deadlock; a non-bool
                                    // or null Data counts as not modified.
                                    Task.Run(() => modifiedAttributeViewModel.GetDataAsync(false)).GetAwaiter().GetResult();

                                    if (modifiedAttributeViewModel.Data is bool && (bool)modifiedAttributeViewModel.Data)
                                    {
                                        IsMatchingGroupModified = true;
                                        // One modified member is enough, so the loop stops at the
                                        // first one found.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // This runs whether or not an edit is in progress. It still holds
                // _matchingGroupLock, so the state comes from the flag just computed.
                ProcessParameterState(IsParameterValueModified);
            }
        }

        /// <summary>
        /// SetAsCompleted is called before the method returns, so the caller always gets a result
        /// that is already complete and carries a Failure status.
        /// </summary>
        public IAsyncResult BeginInitializeValue(AsyncCallback callback, object state)
        {
            #region Method Variable Declaration

            #endregion

            #region Method Implementation

            var asyncResult = new AsyncResult<Status>(callback, state);
            try
            {
                asyncResult.SetAsCompleted(new Status(null, StatusType.Failure, true), null, true);
            }
            catch (Exception exception)
            {
                var logEntry =
                    new RendererLogEntry.ParameterLogEntry("An exception occurred while processing BeginInitializeValue", new List<string> { BrowsePath },
                        TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                Logger.Log(logEntry);
                // A failure status is set only if the first SetAsCompleted did not complete the
                // result, so the result is never completed twice.
                if (!asyncResult.IsCompleted)
                {
                    asyncResult.SetAsCompleted(new Status(null, StatusType.Failure, false), null, true);
                }
            }

            return asyncResult;

            #endregion
        }

        public Status EndInitializeValue(IAsyncResult ar)
        {
            #region Method Variable Declaration

            Status status;

            #endregion

            #region Method Implementation

            try
            {
                // The cast expects an IAsyncResult from BeginInitializeValue. A different result
                // type, or an exception raised by EndInvoke, is logged and returned as a Failure
                // status instead of propagating.
                status = ((AsyncResult<Status>)ar).EndInvoke();
            }
            catch (Exception exception)
            {
                var logEntry =
                    new RendererLogEntry.ParameterLogEntry("An exception occurred while processing EndInitializeValue", new List<string> { BrowsePath },
                        TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                Logger.Log(logEntry);
                status = new Status(null, StatusType.Failure, false);
            }

            return status;

            #endregion
        }

        public async Task ItemHasBeenCheckedAsync()
        {
            #region Method Variable Declaration

            #endregion

            #region Method Implementation

            #endregion
        }

        public async Task ItemHasBeenUnCheckedAsync()
        {
            #region Method Variable Declaration

            #endregion

            #region Method Implementation

            #endregion
        }

        public void UpdateBehavior(IRendererBehavior rendererBehavior)
        {
            // The next Launch passes the new behavior into the WriteAsOneSpecifier it builds.
            RendererBehavior = rendererBehavior;
        }

        private void WriteValueAndPostEditActionExecuter(object state)
        {
            #region Method Variable Declaration

            #endregion

            #region Method Implementation

            WriteValueAndPostEditActionExecutionTask = Task.Run(async () =>
            {
                #region Method Variable Declaration

                #endregion

                #region Method Implementation

                #endregion
            });

            #endregion
        }

        private void QualitySecondaryValidator(object state)
        {
            #region Method Variable Declaration

            #endregion

            #region Method Implementation

            base.QueueWork(null, args =>
            {
                #region Sanity Checking

                #endregion

                #region Execution



                #endregion

            }, args =>
            {
                #region Local non inline handling

                #endregion

                #region Unwrapping Asynchronous Error
                #endregion

                #region Inline Exception handling
                #endregion

            });

            #endregion
        }

        #endregion
    }
}
