/*
 * Resets a parameter before a refresh and releases its attribute subscriptions. The refresh path
 * discards pending user overrides and clears both action-success flags. It then awaits the
 * pre-edit check, clears the pending action-target update under the shared mutex and resets the UI
 * modification flag, and only after that starts the refresh actions. Unsubscription picks a set of
 * attributes depending on whether the critical flag was read successfully as true. It adds any
 * extra attributes supplied by the derived class, awaits all unsubscribes together, and logs
 * failures instead of throwing them.
 */
namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.Common.Subscription.Interfaces;
    using Velledex.CCS.InformationModel.Data;
    using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// Parameter View Model abstract class deriving from the item view model
    /// </summary>
    /// <seealso cref="Velledex.DeviceUI.UidRenderer.Common.ViewModels.ItemViewModel" />
    /// <seealso cref="IParameterValueChangeNotificationCallback" />
    /// <seealso cref="IParameterViewModel" />
    public abstract partial class ParameterViewModel : ItemViewModel, IParameterViewModel
    {
        #region Methods


        /// <summary>
        /// Fires notifier to execute the refresh actions.
        /// </summary>
        public async void FireNotifierToExecuteRefreshActions()
        {
            // Overruled (user-edited) data is dropped first, so the refresh starts from the device
            // value rather than an unsent edit.
            if (null != this.Value)
            {
                //// this code is added to reject user edits if any and continue with refresh 
                this.Value.RemoveOverruledData();
            }

            // The bulk-transfer mark is only reset while bulk editing, matching the condition
            // under which it is unsubscribed below.
            if (this.IsForBulkEdit && null != this.IsMarkedForBulkTransfer)
            {
                this.IsMarkedForBulkTransfer.RemoveOverruledData();
            }

            // Both flags start false, so a reader never sees a success left over from an earlier
            // refresh while this one is in progress.
            this.IsPreEditActionSuccessfullyExecuted = false;
            this.IsRefreshActionSuccessfullyExecuted = false;

            // Because the method is async void, callers cannot await it; control returns to them
            // at this await.
            await this.ExecutePreEditActionIfSpecifiedAsync();

            // The pending-update flag is cleared under the same mutex object that guards the
            // action target value, so this write cannot interleave with other code holding that
            // lock.
            lock (this.ActionTargetValueAttributeAndUisMutex)
            {
                this.hasPendingActionTargetValueUpdate = false;
            }

            this.ValueModificationFromUiFlagService.SetModificationFlag(false);

            this.Logger.Log(new ParameterLogEntry($"{this.GetType().Name} : Set the UI modification flag to FALSE.", TraceEventType.Information));

            // Refresh actions are started only after the pre-edit result and the modification flag
            // are settled.
            this.ExecuteRefreshActionsIfSpecified();
        }

        /// <summary>
        /// Executes the pre-edit actions if any are specified.
        /// </summary>
        private async Task ExecutePreEditActionIfSpecifiedAsync()
        {
            // The direct cast throws if PreEditParameterActions is some other type, while a null
            // value passes through.
            IList<IAction> preEditActions = await this.RetrieveActionsAsync((ActionAttributeViewModel)this.PreEditParameterActions);

            // The result only records whether pre-edit actions exist: a null or zero-length list
            // yields true, and one or more actions yields false.
            if ((null == preEditActions) || (preEditActions.Count <= 0))
            {
                this.SetPreEditActionExecutionResult(true);
            }
            else
            {
                this.SetPreEditActionExecutionResult(false);
            }
        }

        /// <summary>
        /// Unsubscribes all attributes of the parameter.
        /// </summary>
        /// <returns>The status of the operation.</returns>
        public async Task<Status> UnsubscribeAsync()
        {
            try
            {
                var subscription = new List<Task>();

                // The (bool) cast throws if Data is null or not a boolean; that exception ends up
                // in the catch below. When the flag reads true, only Value, IsModified, Help and
                // WriteAsOneRelations are released, and IsCritical itself stays subscribed.
                if (null != this.IsCritical && null != this.IsCritical.Status && this.IsCritical.Status.IsSuccessful && (bool)this.IsCritical.Data)
                {
                    if (null != this.Value)
                    {
                        subscription.Add(this.Value.UnsubscribeAsync());
                    }

                    if (null != this.IsModified)
                    {
                        subscription.Add(this.IsModified.UnsubscribeAsync());
                    }

                    if (null != this.Help)
                    {
                        subscription.Add(this.Help.UnsubscribeAsync());
                    }

                    if (null != this.WriteAsOneRelations)
                    {
                        subscription.Add(this.WriteAsOneRelations.UnsubscribeAsync());
                    }
                }
                else
                {
                    // Without a confirmed critical flag, every attribute present is released.
                    if (null != this.Value)
                    {
                        subscription.Add(this.Value.UnsubscribeAsync());
                    }

                    if (null != this.ValidityFacade)
                    {
                        subscription.Add(this.ValidityFacade.UnsubscribeAsync());
                    }

                    if (null != this.VisibilityFacade)
                    {
                        subscription.Add(this.VisibilityFacade.UnsubscribeAsync());
                    }

                    if (null != this.IsModified)
                    {
                        subscription.Add(this.IsModified.UnsubscribeAsync());
                    }

                    if (null != this.Class)
                    {
                        subscription.Add(this.Class.UnsubscribeAsync());
                    }

                    if (null != this.Help)
                    {
                        subscription.Add(this.Help.UnsubscribeAsync());
                    }

                    if (null != this.IsCritical)
                    {
                        subscription.Add(this.IsCritical.UnsubscribeAsync());
                    }

                    if (null != this.IsLoopWarningVariable)
                    {
                        subscription.Add(this.IsLoopWarningVariable.UnsubscribeAsync());
                    }

                    if (null != this.IsFactoryProtectedVariable)
                    {
                        subscription.Add(this.IsFactoryProtectedVariable.UnsubscribeAsync());
                    }

                    if (null != this.WriteAsOneRelations)
                    {
                        subscription.Add(this.WriteAsOneRelations.UnsubscribeAsync());
                    }

                    // Handling is released only for writable parameters.
                    if (!this.IsReadOnly && null != this.Handling)
                    {
                        subscription.Add(this.Handling.UnsubscribeAsync());
                    }

                    if (this.IsForBulkEdit && null != this.IsMarkedForBulkTransfer)
                    {
                        subscription.Add(this.IsMarkedForBulkTransfer.UnsubscribeAsync());
                    }
                }

                // Extra attributes from the derived class are added in both branches.
                subscription.AddRange(this.AddAdditionalAttributesSubscription().Select(x => x.UnsubscribeAsync()));
                // All unsubscribes run concurrently; if several fail, awaiting rethrows only the
                // first exception, which is the one logged.
                await Task.WhenAll(subscription);
            }
            catch (Exception exc)
            {
                var logEntry = new ParameterLogEntry($"Error unsubscribing .. Exception - {exc.Message}", new List<string> { this.BrowsePath }, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exc);
                this.Logger.Log(logEntry);
            }

            // Success is returned even after an exception was caught and logged, so callers cannot
            // detect a failed unsubscribe from this status.
            return new Status(null, StatusType.Success, true);
        }
        #endregion
    }
}
