using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;
using Velledex.Utilities.Common.ViewModels;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    /// <summary>
    /// View model of one attribute of a node (Label, Help, Validity, Value ...), read through the
    /// aggregate of the node's attributes it belongs to and kept current by a subscription to that
    /// attribute. Derived view models shape the raw data in <see cref="ExtractData"/>.
    /// </summary>
    public class AttributeViewModelFacade : BaseViewModel, IAttributeViewModel, IPublishing<PublishResult, SubscriptionGoneResult>
    {
        private readonly object subscriptionLock = new object();
        private object data;
        private Status status = new Status(null, StatusType.Success, true);
        private bool isError;
        private bool isSubscriptionActive;
        private bool isSubscribable = true;
        private bool isDisposed;

        /// <summary>
        /// Creates the view model of the attribute <paramref name="name"/> of the aggregate's node.
        /// </summary>
        public AttributeViewModelFacade(string name, AggregateAttributeViewModel aggregateVm, ILogger logger, IEventAggregator eventAggregator)
            : base(logger)
        {
            Name = name;
            AggregateVm = aggregateVm;
            EventAggregator = eventAggregator;
        }

        /// <inheritdoc/>
        public string Name { get; }

        /// <summary>The aggregate the attribute is read from.</summary>
        protected AggregateAttributeViewModel AggregateVm { get; }

        /// <summary>The event aggregator given at construction.</summary>
        protected IEventAggregator EventAggregator { get; }

        /// <summary>
        /// The attribute's data; a change raises PropertyChanged and tells the value-change callback.
        /// </summary>
        public object Data
        {
            get => data;
            set
            {
                if (Equals(data, value))
                {
                    return;
                }

                data = value;
                OnPropertyChanged(nameof(Data));
                NotifyValueChangeCallback?.NotifyValueChange(Name);
            }
        }

        /// <summary>
        /// The attribute's data as text (empty without data), as labels and log entries show the attribute.
        /// </summary>
        public override string ToString()
        {
            return Convert.ToString(Data);
        }

        /// <summary>The status of the last read or publish.</summary>
        public Status Status
        {
            get => status;
            protected set => RaiseAndSetIfChanged(nameof(Status), ref status, value);
        }

        /// <inheritdoc/>
        public IAttributeNotificationCallback PropertyErrorNotificationCallback { get; set; }

        /// <inheritdoc/>
        public INotifyValueChangeCallback NotifyValueChangeCallback { get; set; }

        /// <inheritdoc/>
        public SubscriptionId SubscriptionId { get; private set; }

        /// <inheritdoc/>
        public bool IsError => isError;

        /// <inheritdoc/>
        public bool IsSubscriptionActive => isSubscriptionActive;

        /// <inheritdoc/>
        public bool IsSubscribable => isSubscribable;

        /// <inheritdoc/>
        public void SetIsError(bool isError)
        {
            this.isError = isError;
        }

        /// <inheritdoc/>
        public void SetSubscriptionState(bool isSubscriptionActive, bool isSubscribable)
        {
            this.isSubscriptionActive = isSubscriptionActive;
            this.isSubscribable = isSubscribable;
        }

        /// <summary>
        /// Reads the attribute from the aggregate (again from the node when <paramref name="bRefresh"/>
        /// is set) and takes its data. Returns whether the read succeeded, and the data. (The owner
        /// is not told here: it re-reads an attribute when told of its error.)
        /// </summary>
        public virtual async Task<Tuple<bool, object>> GetDataAsync(bool bRefresh)
        {
            Tuple<Status, object> result = await AggregateVm.GetDataAsync(Name, bRefresh);
            Status = result.Item1;
            SetIsError(!Status.IsSuccessful);
            NotifyDataUpdated(result.Item2);

            return new Tuple<bool, object>(Status.IsSuccessful, Data);
        }

        /// <summary>
        /// Starts the subscription in the background, then reads the data: a subscription publishes
        /// only changes. The outcome is kept in the subscription state. (ParameterViewModel calls it
        /// on the Value attribute through dynamic.)
        /// </summary>
        public void InitiateSubscription()
        {
            _ = SubscribeAsync().ContinueWith(_ => GetDataAsync(false)).Unwrap();
        }

        /// <summary>
        /// Subscribes to changes of the attribute on the node. True when the subscription stands.
        /// </summary>
        public virtual async Task<bool> SubscribeAsync()
        {
            if (!IsSubscribable || isDisposed)
            {
                return false;
            }

            lock (subscriptionLock)
            {
                if (SubscriptionId != null)
                {
                    return true;
                }
            }

            var result = await AggregateVm.SubscribeAsync(Name, this, null);
            bool subscribed = result != null && result.Status != null && result.Status.IsSuccessful && result.Data != null;
            lock (subscriptionLock)
            {
                SubscriptionId = subscribed ? result.Data : null;
            }

            SetSubscriptionState(subscribed, IsSubscribable);
            if (!subscribed)
            {
                Logger?.Log(new AttributesFacadeLogEntry($"Subscription to the attribute {Name} failed.", new System.Collections.Generic.List<string>(), TraceEventType.Warning));
            }

            return subscribed;
        }

        /// <summary>
        /// Ends the subscription. True when there was none or it ended.
        /// </summary>
        public virtual async Task<bool> UnsubscribeAsync()
        {
            SubscriptionId subscriptionId;
            lock (subscriptionLock)
            {
                subscriptionId = SubscriptionId;
                SubscriptionId = null;
            }

            SetSubscriptionState(false, IsSubscribable);
            if (subscriptionId == null)
            {
                return true;
            }

            var result = await AggregateVm.UnsubscribeAsync(Name, subscriptionId);
            return result?.Status?.IsSuccessful == true;
        }

        /// <summary>
        /// A published change of the attribute: the aggregate and this view model take it; the
        /// owner is told when the attribute reports an error.
        /// </summary>
        public virtual void Publish(PublishResult publishResult)
        {
            if (publishResult == null)
            {
                return;
            }

            Status = publishResult.Status ?? Status;
            AggregateVm.UpdateData(Name, Status, publishResult.AttributeValue);
            SetIsError(!Status.IsSuccessful);
            NotifyDataUpdated(Status.IsSuccessful ? publishResult.AttributeValue : null);
            if (!Status.IsSuccessful)
            {
                PropertyErrorNotificationCallback?.Notify(this);
            }
        }

        /// <summary>
        /// The node ended the subscription.
        /// </summary>
        public virtual void NotifySubscriptionGone(SubscriptionGoneResult subGoneResult)
        {
            lock (subscriptionLock)
            {
                SubscriptionId = null;
            }

            SetSubscriptionState(false, IsSubscribable);
            PropertyErrorNotificationCallback?.Notify(this);
        }

        /// <summary>
        /// Called with newly read or published data; takes it through <see cref="ExtractData"/>.
        /// </summary>
        protected virtual void NotifyDataUpdated(object dataValue)
        {
            ExtractData(dataValue);
        }

        /// <summary>
        /// Takes the data as it came.
        /// </summary>
        protected virtual void ExtractData(object dataValue)
        {
            Data = dataValue;
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Ends the subscription (in the background) and drops the callbacks.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }

            isDisposed = true;
            if (disposing)
            {
                _ = UnsubscribeAsync();
                PropertyErrorNotificationCallback = null;
                NotifyValueChangeCallback = null;
            }
        }
    }
}
