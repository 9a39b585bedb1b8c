using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Async;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Data;
using Velledex.DeviceUI.UidRenderer.Common.Events;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers
{
    /// <summary>
    /// The steps of the top-level renderer the other pieces build on: the items made from the
    /// content and laid out, their data read, the subscriptions (to the content and of the
    /// items), the processing of published content, and the actions run on close and dispose.
    /// </summary>
    public partial class TopLevelMenuViewModel
    {
        /// <summary>Reads the data of the laid-out items.</summary>
        public async Task<Status> InitializeDataAsync()
        {
            var items = ItemList?.ToList() ?? new List<IItemViewModel>();
            await Task.WhenAll(items.OfType<IItemViewModelDataInitialization>().Select(item => item.InitializeDataAsync()));
            return new Status(null, StatusType.Success, true);
        }

        /// <summary>
        /// Subscribes to the content (published content arrives in Publish), then starts the
        /// subscriptions of the items in the background.
        /// </summary>
        public async Task<Status> InitiateSubscriptionAsync()
        {
            await AsyncEndInitiateSubscription();
            QueueWork(ItemList?.ToList() ?? new List<IItemViewModel>(), AsyncInitiateItemSubscription, ItemListSubscribingAsyncCompleted);
            return new Status(null, StatusType.Success, true);
        }

        /// <summary>Ends the subscription to the content and the items' subscriptions.</summary>
        public async Task<Status> UnsubscribeAsync()
        {
            var subscriptionId = _subscriptionId;
            if (subscriptionId != null)
            {
                var layout = (UidNode as IUidLayout) ?? (UidBaseNode as IUidLayout);
                layout?.Unsubscribe(subscriptionId);
                _subscriptionId = null;
                _eventAggregator?.GetEvent<UnsubscribeEvent>().Publish(subscriptionId);
            }

            var items = ItemList?.ToList() ?? new List<IItemViewModel>();
            await Task.WhenAll(items.OfType<ISubscribable>().Select(item => item.UnsubscribeAsync()));
            return new Status(null, StatusType.Success, true);
        }

        /// <summary>The processor that makes the items of the current content (layout or edit display).</summary>
        protected ILayoutContentProcessor CreateLayoutContentProcessor()
        {
            if (Content is IUidEditDisplayContent)
            {
                return new EditDisplayContentProcessor(Logger, IsForBulkEdit);
            }

            return new RendererLayoutContentProcessor(Logger, _eventAggregator, IsForBulkEdit);
        }

        /// <summary>
        /// Makes the item view models of the content, lays them out and reads their data; the
        /// renderer is then ready.
        /// </summary>
        private async Task ExtractAndLayoutItemsAsync(IUidBase uidBase)
        {
            var layoutContentInfo = new RendererLayoutContentInfo(Content, IsReadOnly, View, IsWriteAsOnePopupAllowed,
                SubWindowLaunchNotificationCallback, null, this, UipLaunchNotificationCallback, LayoutRule, RendererBehavior);
            var result = await LayoutContentProcessor.ExtractItemsAsync(layoutContentInfo, uidBase);
            if (result?.Status != null && !result.Status.IsSuccessful)
            {
                Status = result.Status;
                State = ItemState.Error;
                SetErrorState(ErrorState.ErrorLoading, true);
                return;
            }

            await ProcessLayoutAsync(result?.ItemList ?? new List<IItemViewModel>());
            await InitializeDataAsync();
            State = ItemState.Ready;
        }

        /// <summary>
        /// Takes the newest published content (older ones waiting are dropped) and makes and lays
        /// out the items anew, as long as content keeps arriving; then the next publish starts
        /// processing again.
        /// </summary>
        private async Task ProcessPublishedContentAsync()
        {
            try
            {
                while (_uipStack.TryPop(out var publishResult))
                {
                    _uipStack.Clear();
                    if (publishResult.ContentValue is IUidContent content)
                    {
                        Content = content;
                    }

                    var oldItems = ItemList?.ToList() ?? new List<IItemViewModel>();
                    LayoutContentProcessor = CreateLayoutContentProcessor();
                    await ExtractAndLayoutItemsAsync(UidBaseNode);
                    await Task.WhenAll(ItemList.OfType<ISubscribable>().Select(item => item.InitiateSubscriptionAsync()));
                    foreach (var oldItem in oldItems)
                    {
                        oldItem.Dispose();
                    }
                }
            }
            catch (Exception exception)
            {
                var logEntry = new TopLevelContainerLogEntry($"\"{Label}\" - processing the published content failed", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                Logger.Log(logEntry);
            }
            finally
            {
                lock (_uipStackLockObj)
                {
                    _initialized = false;
                }
            }
        }

        /// <summary>True while published content waits to be processed.</summary>
        private Task<bool> HasPendingPublishedContentAsync()
        {
            return Task.FromResult(!_uipStack.IsEmpty);
        }

        /// <summary>
        /// Runs the pending actions of the edit displays (kept by label) through the host; the
        /// ones that ran are dropped. True when all of them succeeded.
        /// </summary>
        private async Task<bool> SubmitChanges()
        {
            bool succeeded = true;
            foreach (var entry in _tagToPresPreEditActionListMap.ToList())
            {
                bool ran = await InvokeActionsAsync(entry.Key, entry.Value);
                if (ran)
                {
                    _tagToPresPreEditActionListMap.TryRemove(entry.Key, out _);
                }

                succeeded &= ran;
            }

            return succeeded;
        }

        /// <summary>
        /// Closing a renderer that is no edit display runs no actions: the close completes at once.
        /// </summary>
        private Task ExecuteActions(AsyncResult<Status> result)
        {
            _exitAndPostEditActionStatus = ExitAndPostEditActionExecutionStatus.ExecuteFinished;
            result.SetAsCompleted(new Status(null, StatusType.Success, true), null, false);
            return Task.CompletedTask;
        }

        /// <summary>Runs the edit display's post-edit actions through the host and records the outcome.</summary>
        private async Task ExecutePostEditActions()
        {
            var postEditActions = (Content as IUidEditDisplayContent)?.GetPostEditActionList();
            var actions = postEditActions?.Status?.IsSuccessful == true
                ? postEditActions.ItemsList.Select(result => result.Data).Where(action => action != null).Cast<IActionBase>().ToList()
                : new List<IActionBase>();
            bool succeeded = actions.Count == 0 || await InvokeActionsAsync(string.IsNullOrEmpty(Label) ? GetType().Name : Label, actions);
            _exitAndPostEditActionStatus = succeeded ? ExitAndPostEditActionExecutionStatus.ExecuteFinished : ExitAndPostEditActionExecutionStatus.ExecutedFinishedWithError;
        }

        /// <summary>On dispose: ends the subscriptions and releases the items; a failure is only logged.</summary>
        private async Task BestEffortExecuteDisposeActions()
        {
            try
            {
                await UnsubscribeAsync();
                foreach (var item in ItemList?.ToList() ?? new List<IItemViewModel>())
                {
                    item.Dispose();
                }

                ContainerLayoutHeirarchy?.Dispose();
                LayoutContentProcessor?.Dispose();
            }
            catch (Exception exception)
            {
                var logEntry = new TopLevelContainerLogEntry($"\"{Label}\" - releasing the renderer failed", TraceEventType.Warning);
                logEntry.ExtendedProperties.Add("Exception", exception);
                Logger.Log(logEntry);
            }
        }

        /// <summary>Hands the actions to the host and waits for them; true when they succeeded.</summary>
        private async Task<bool> InvokeActionsAsync(string label, IEnumerable<IActionBase> actions)
        {
            var specifier = new ClientInvokeActionSpecifier(label, actions, this, RendererBehavior, true);
            var done = new TaskCompletionSource<IAsyncResult>();
            _cpHostServices.BeginInvokeActions(specifier, ar => done.TrySetResult(ar), null);
            var asyncResult = await done.Task.ConfigureAwait(false);
            return _cpHostServices.EndInvokeActions(asyncResult)?.IsSuccessful == true;
        }
    }
}
