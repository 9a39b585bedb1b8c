/*
 * Runs the asynchronous edit and action flow of a parameter view model. ExecuteAsync stores the
 * new data on Value, then looks for filtered pre-edit actions. If there are any, the write happens
 * only after they succeed; if there are none, it happens directly. OnPreEditActionsCompletedAsync
 * ends the host's action invocation and gates the write the same way. The background runners move
 * primary or secondary action execution onto the thread pool, and RefreshValueAfterActionAsync
 * rereads the value after a successful refresh action.
 */
namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    #region using statements
    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.Common.Subscription.Interfaces;
    using Velledex.CCS.InformationModel.Data.Enumeration;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Resources;
    using static Velledex.DeviceUI.UidRenderer.ByteArrayHelper;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Velledex.CCS.Common.Data;
    #endregion using statements
    public abstract partial class ParameterViewModel : ItemViewModel, IParameterViewModel, IItemViewModel, IDisposable, ISubscribable, IItemViewModelDataInitialization, IAttributeNotificationCallback, IParameterChangeNotification, ISubWindowViewModel, IContainSubWindowCallback, IDynamicItem, IActionStateNotification, IEquatable<ParameterViewModel>, IParameterValueChangeNotificationCallback, IIsMarkedForTransferCallback, IItemBehavior, ISourceParameter
    {
        #region Private members

        #region Async action members.

        private async Task ExecuteAsync(object value)
        {
            // A null value throws before anything is stored, so Value keeps its previous data.
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            ((IOverruleDataAttributeViewModel)this.Value).SetData(value);
            // Only actions that pass the filter count. An empty filtered list sends control
            // straight to the write below, skipping pre-edit actions.
            List<IAction> parameterActions = await this.GetFilteredParameterActionsAsync(this.PreEditParameterActions);
            if (parameterActions.Any())
            {
                this.InvokePreEditActions();
                if (this.IsPreEditActionSuccessfullyExecuted)
                {
                    await this.WriteValueWithInvokePostEditAction();
                }
            }
            else
            {
                await this.WriteValueWithInvokePostEditAction();
            }
        }

        private async Task RunSecondaryActionsInBackgroundAsync()
        {
            if (this.actionHandler != null)
            {
                // Task.Run with a Func<Task> unwraps the inner task, so awaiting it waits until
                // ExecuteSecondaryActionsAsync finishes. Without an actionHandler the method
                // completes at once.
                await Task.Run(new Func<Task>(this.ExecuteSecondaryActionsAsync));
            }
        }

        private async Task RunPrimaryActionsInBackgroundAsync()
        {
            if (this.actionHandler != null)
            {
                await Task.Run(new Func<Task>(this.ExecutePrimaryActionsAsync));
            }
        }

        private async Task OnPreEditActionsCompletedAsync(IAsyncResult asyncResult)
        {
            // The status returned by ending the host invocation sets the success flag, and that
            // flag gates the write. A failed status leaves the value unwritten.
            Status status = this.HostActionNotificationService.EndInvokeActions(asyncResult);
            this.SetPreEditActionSucceeded(status.IsSuccessful);
            if (this.IsPreEditActionSuccessfullyExecuted)
            {
                await this.WriteValueWithInvokePostEditAction();
            }
        }

        private async Task RefreshValueAfterActionAsync()
        {
            if (this.IsRefreshActionSuccessfullyExecuted)
            {
                // Data is fetched first and PostGetValueAsync runs only after it arrives. Both
                // steps are skipped when the refresh action failed.
                await ((IAttributeViewModel)this.Value).GetDataAsync(true);
                await this.PostGetValueAsync();
            }
        }

        #endregion Async action members.
        #endregion Private members
    }
}
