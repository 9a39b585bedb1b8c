using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    /// <summary>
    /// The state of a container view model that the pieces of the class share beyond what
    /// ContainerViewModel.cs declares: disposal and subscription state, the locks of the item
    /// list and the error map, the access to the node's content, and the steps that subscribe,
    /// update and release the items.
    /// </summary>
    public abstract partial class ContainerViewModel
    {
        private readonly object _errorDictionaryLock = new object();
        private readonly object _itemListLock = new object();

        /// <summary>Value-change callbacks of the items, dropped when the layout is replaced.</summary>
        private readonly Dictionary<IItemViewModel, IParameterValueChangeNotificationCallback> _valueChangeCallbackDictionary =
            new Dictionary<IItemViewModel, IParameterValueChangeNotificationCallback>();

        private bool _isDisposed;
        private ContainerContentAccess _contentAccess;

        /// <summary>Where the subscription to the container's content stands.</summary>
        public SubscriptionState SubscriptionState { get; protected set; }

        /// <summary>The type of the view model that shows the container's content.</summary>
        public Type ViewModelType { get; protected set; }

        /// <summary>Reads the container node's content and follows its subscription.</summary>
        protected ContainerContentAccess ContentProcessor => _contentAccess ??= new ContainerContentAccess(this);

        /// <summary>
        /// Subscribes to the content of the container node (published content arrives in Publish),
        /// then starts the subscriptions of its items.
        /// </summary>
        protected async Task<Status> SubscribeAsync()
        {
            await InitiateSubscriptionToContentAsync();
            await SubscribeItemsAsync(ItemList?.ToList() ?? new List<IItemViewModel>());
            return _subscriptionId != null ? new Status(null, StatusType.Success, true) : Status;
        }

        /// <summary>
        /// Releases the items: the layout hierarchy and every item view model.
        /// </summary>
        private Task DisposeAsync()
        {
            var hierarchy = ContainerLayoutHeirarchy as IDisposable;
            ContainerLayoutHeirarchy = null;
            hierarchy?.Dispose();

            List<IItemViewModel> items;
            lock (_itemListLock)
            {
                items = ItemList?.ToList() ?? new List<IItemViewModel>();
                ItemList?.Clear();
            }

            foreach (var item in items)
            {
                item.Cleanup();
                item.Dispose();
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Ends the subscriptions of the container: its own and the one to its content.
        /// </summary>
        private async Task ReleaseUidAsync()
        {
            await UnsubscribeAsync();
            await ContentProcessor.SubscribeToModelGoneAsync();
        }

        /// <summary>
        /// Starts the subscriptions of the items laid out anew.
        /// </summary>
        private async Task SubscribeItemsAsync(IEnumerable<IItemViewModel> items)
        {
            var tasks = items.OfType<ISubscribable>().Select(item => item.InitiateSubscriptionAsync()).ToList();
            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Brings one item up to date after the container's content was published again: a
        /// container takes its new content, another item reads its data again.
        /// </summary>
        private async Task ProcessItemAsync(IItemViewModel item)
        {
            if (item is IContainerViewModel container)
            {
                await container.UpdateContentAsync(container.GetUidContent());
            }
            else if (item is IItemViewModelDataInitialization initializable)
            {
                await initializable.InitializeDataAsync();
            }
        }

        /// <summary>
        /// True for status data telling that a subscribed model went away, which the items report
        /// while a published content replaces them.
        /// </summary>
        private static bool IsPublishStatusData(object statusData)
        {
            return statusData is InformationModelStatus status && status == InformationModelStatus.SubscribedModelGone;
        }

        /// <summary>
        /// The container's access to the content of its node: reading it, handing it on as a
        /// publish would, and ending the subscription to it.
        /// </summary>
        protected class ContainerContentAccess
        {
            private readonly ContainerViewModel container;

            public ContainerContentAccess(ContainerViewModel container)
            {
                this.container = container;
            }

            /// <summary>
            /// Reads the node's content: its label and help, and the type of the container's view model.
            /// </summary>
            public Task<ContainerContentData> GetContentAsync()
            {
                return Task.Run(() =>
                {
                    IUidContent content = ReadContent(out _);
                    return content == null ? null : new ContainerContentData(LabelOf(content), HelpOf(content), container.GetType());
                });
            }

            /// <summary>
            /// Reads the node's content and hands it back as a publish of that content would.
            /// </summary>
            public Task<SingleResult<PublishContentResult>> PublishAsync(object content, object publishState)
            {
                return Task.Run(() =>
                {
                    IUidContent current = content as IUidContent ?? ReadContent(out Status status);
                    if (current == null)
                    {
                        return new SingleResult<PublishContentResult>(null, CommonStatus.Bad);
                    }

                    var publishResult = new PublishContentResult
                    {
                        Status = new Status(null, StatusType.Success, true),
                        ContentValue = current,
                        SubscriptionId = container._subscriptionId,
                        PublishState = publishState,
                    };
                    return new SingleResult<PublishContentResult>(publishResult);
                });
            }

            /// <summary>
            /// Ends the subscription to the node's content. ModelGone tells that the container no
            /// longer follows the content.
            /// </summary>
            public Task<SingleResult<ContentModelGone>> SubscribeToModelGoneAsync()
            {
                return Task.Run(() =>
                {
                    SubscriptionId subscriptionId = container._subscriptionId;
                    if (subscriptionId == null || !(container.UidNode is IUidLayout layout))
                    {
                        return new SingleResult<ContentModelGone>(new ContentModelGone(true));
                    }

                    SingleResult<string> result = layout.Unsubscribe(subscriptionId);
                    bool gone = result?.Status?.IsSuccessful == true;
                    if (gone)
                    {
                        container._subscriptionId = null;
                    }

                    return new SingleResult<ContentModelGone>(new ContentModelGone(gone));
                });
            }

            private IUidContent ReadContent(out Status status)
            {
                status = null;
                switch (container.UidNode)
                {
                    case IUidLayout<IUidLayoutContent> layout:
                        var layoutResult = layout.GetContent();
                        status = layoutResult?.Status;
                        return layoutResult?.Status?.IsSuccessful == true ? layoutResult.Data : null;
                    case IUidLayout<IUidEditDisplayContent> editDisplay:
                        var editDisplayResult = editDisplay.GetContent();
                        status = editDisplayResult?.Status;
                        return editDisplayResult?.Status?.IsSuccessful == true ? editDisplayResult.Data : null;
                    default:
                        return container.Content;
                }
            }

            private string LabelOf(IUidContent content)
            {
                switch (content)
                {
                    case IUidLayoutContent layoutContent:
                        return container.ExtractData(layoutContent.GetLabel(), string.Empty);
                    case IUidEditDisplayContent editDisplayContent:
                        return container.ExtractData(editDisplayContent.GetLabel(), string.Empty);
                    default:
                        return container.Label;
                }
            }

            private string HelpOf(IUidContent content)
            {
                switch (content)
                {
                    case IUidLayoutContent layoutContent:
                        return container.ExtractData(layoutContent.GetHelp(), string.Empty);
                    case IUidEditDisplayContent editDisplayContent:
                        return container.ExtractData(editDisplayContent.GetHelp(), string.Empty);
                    default:
                        return container.Help;
                }
            }
        }

        /// <summary>Label, help and view model type of a container's content.</summary>
        protected class ContainerContentData
        {
            public ContainerContentData(string label, string help, Type viewModelType)
            {
                Label = label;
                Help = help;
                ViewModelType = viewModelType;
            }

            public string Label { get; }

            public string Help { get; }

            public Type ViewModelType { get; }
        }

        /// <summary>Whether a container no longer follows its content.</summary>
        protected class ContentModelGone
        {
            public ContentModelGone(bool modelGone)
            {
                ModelGone = modelGone;
            }

            public bool ModelGone { get; }
        }
    }
}
