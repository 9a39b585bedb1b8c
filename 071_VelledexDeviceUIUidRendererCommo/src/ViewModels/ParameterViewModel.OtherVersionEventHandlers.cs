namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    using Velledex.CCS.Common.Actions;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.Common.Subscription.Interfaces;
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.InformationModel.Data;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    using Status = Velledex.CCS.Common.Status.Status;

    /// <summary>
    /// Contains our parameter view model class.
    /// </summary>
    public abstract partial class ParameterViewModel : ItemViewModel, IParameterViewModel, IItemViewModel, IDisposable,
        ISubscribable, IItemViewModelDataInitialization, IAttributeNotificationCallback, IParameterChangeNotification,
        ISubWindowViewModel, IContainSubWindowCallback, IDynamicItem, IActionStateNotification,
        IEquatable<ParameterViewModel>, IParameterValueChangeNotificationCallback, IIsMarkedForTransferCallback,
        IItemBehavior, ISourceParameter
    {
        #region Events

        /// <summary>
        /// Handles BackgroundWorker event
        /// </summary>
        /// <param name="e">Instance containing the event data.</param>
        private void BackgroundWorker_DoWork(DoWorkEventArgs e)
        {
            // The background worker's event data is ignored; all work happens in TaskEntrance.
            TaskEntrance();
        }

        /// <summary>
        /// Executes reset action.
        /// </summary>
        /// <param name="parameter">Parameter corresponding to ICommand's Execute protocol.</param>
        private void ExecuteResetAction(object parameter)
        {
            // Reset only re-assesses the behavior before writing; the command argument is not
            // used.
            AssessBehaviorBeforeWriting();
        }

        /// <summary>
        /// Execute refresh action
        /// </summary>
        /// <param name="parameter">Sender</param>
        private void ExecuteRefreshAction(object parameter)
        {
            // The returned task is not awaited, so the command returns at once and errors from the
            // refresh do not surface here.
            RefreshAsync();
        }

        /// <summary>
        /// Execute launch action
        /// </summary>
        /// <param name="parameter">Launch</param>
        private void ExecuteLaunchAction(object parameter)
        {
            Launch();
        }

        /// <summary>
        /// Executes the write parameter action.
        /// </summary>
        /// <param name="parameter">Parameter corresponding to ICommand's Execute protocol.</param>
        private void ExecuteWriteAction(object parameter)
        {
            // The write is started without awaiting, so the command returns before the write
            // finishes.
            WriteAsync();
        }

        /// <summary>
        /// Handles the PropertyChanged event of the Class object.
        /// </summary>
        /// <param name="sender">Sender</param>
        private void Class_PropertyChanged(object sender)
        {
            // Any property change on the class re-evaluates whether the parameter can be edited.
            AssessEditBehavior();
        }

        /// <summary>
        /// Unsubscribes the subscription asynchronous.
        /// </summary>
        /// <returns>Task contain nothing</returns>
        private async Task UnsubscribeSubscriptionAsync()
        {
            // Linked attributes are disposed only after the unsubscribe has completed, so no
            // callback from the subscription reaches an already disposed member.
            await UnsubscribeAsync();

            ((IDisposable)this.Handling)?.Dispose();
            ((IDisposable)this.Help)?.Dispose();
            ((IDisposable)this.IsCritical)?.Dispose();
            ((IDisposable)this.IsLoopWarningVariable)?.Dispose();
            ((IDisposable)this.IsFactoryProtectedVariable)?.Dispose();
            ((IDisposable)this.IsModified)?.Dispose();
            ((IDisposable)this.PostEditParameterActions)?.Dispose();
            ((IDisposable)this.PreEditParameterActions)?.Dispose();
            ((IDisposable)this.RefreshParameterActions)?.Dispose();
            ((IDisposable)this.ValidityFacade)?.Dispose();
            ((IDisposable)this.VisibilityFacade)?.Dispose();
            ((IDisposable)this.Value)?.Dispose();
            ((IDisposable)this.WriteAsOneRelations)?.Dispose();
            ((IDisposable)this.Class)?.Dispose();
            ((IDisposable)this.IsMarkedForBulkTransfer)?.Dispose();

            // Dropping the command and callback references keeps the view and the change listener
            // from calling into this instance or holding it in memory after teardown.
            this.SaveCommand = null;
            this.InvokePreEditActionCommand = null;
            this.ParameterChangeNotificationCallback = null;

            ((IDisposable)this.ParameterStatus)?.Dispose();

            // The lock keeps the clear and the null assignment together against other threads
            // using the subscribed items; a second unsubscribe finds null and skips the block.
            lock (this.subscribedItemsLock)
            {
                if (this.subscribedItems != null)
                {
                    this.subscribedItems.Clear();
                    this.subscribedItems = null;
                }
            }
        }

        /// <summary>
        /// Notifies that the parameter marked for edit has been checked.
        /// </summary>
        /// <returns>Task contain nothing</returns>
        private async Task NotifyParameterMarkedForEditCheckedAsync()
        {
            // This instance is passed so the handler knows which parameter finished its edit
            // check.
            await this.editCheckHandler.ParameterMarkedForEditCheckedAsync(this);
        }

        /// <summary>
        /// call the postedit functions
        /// </summary>
        /// <returns>Task contain nothing</returns>
        private async Task HandlePostEditActionAsync()
        {
            await WriteValueWithInvokePostEditAction();
        }
        #endregion Events
    }
}
