/*
 * Caches a fixed list of one node's attributes behind a single fetch that concurrent callers
 * share. GetAllDataAsync decides under m_subscriptionLock whether to start a fetch or await the
 * one in flight. The starting caller runs BaseNode.GetAttributes on a long-running task, rebuilds
 * the dictionary through PopulateContainers, clears the flags and completes the shared
 * TaskCompletionSource. GetDataAsync then reads one entry, and UpdateData changes entries in
 * place. After a successful fetch, later calls fetch again only when bRefresh is true.
 */
namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Client.Interfaces.Data;
    using Velledex.CCS.Client.Interfaces.Results;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.Common.Subscription.Interfaces;
    using Velledex.Utilities.Common.ViewModels;

    using StatusType = Velledex.CCS.Common.Status.StatusType;

    public class AggregateAttributeViewModel : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Keyed by the attribute name in each returned result, and rebuilt by every fetch.
        /// </summary>
        private readonly ConcurrentDictionary<string, AttributeContainer> m_attributes =
            new ConcurrentDictionary<string, AttributeContainer>();

        /// <summary>
        /// True while a fetch runs, so callers arriving then await m_completionSource instead of
        /// starting a second fetch.
        /// </summary>
        private bool m_bActiveSubscription;

        /// <summary>
        /// Replaced each time a fetch starts, so waiters are completed with that fetch's result or
        /// exception.
        /// </summary>
        private TaskCompletionSource<ResultList<AttributeValue>> m_completionSource = new TaskCompletionSource<ResultList<AttributeValue>>();

        /// <summary>
        /// Starts true so the first call fetches, is cleared after a successful fetch, and is set
        /// again by bRefresh.
        /// </summary>
        private bool m_subscribed = true;

        private readonly object m_subscriptionLock = new object();

        private readonly object m_updateLock = new object();

        public AggregateAttributeViewModel(IBaseNode baseNode, List<string> attributesToAggregate)
        {
            this.BaseNode = baseNode;
            this.AttributesToAggregate = attributesToAggregate;
        }

        public IBaseNode BaseNode { get; }

        public List<string> AttributesToAggregate { get; }

        private Task<ResultList<AttributeValue>> GetAttributesAsync()
        {
            return Task.Factory.StartNew(
                () => { return OnSubscribe(); },
                TaskCreationOptions.LongRunning);
        }

        private async Task<SingleResult<string>> OnSetAttributeValue(AttributeValue value)
        {
            return await Task.Factory.StartNew(
                () =>
                {
                    return this.BaseNode.SetAttribute(value);
                },
                TaskCreationOptions.LongRunning);
        }

        public async Task<Tuple<Status, object>> GetDataAsync(string name, bool bRefresh)
        {
            await GetAllDataAsync(bRefresh);
            lock (m_updateLock)
            {
                // A name is missing if the whole fetch failed, since PopulateContainers then
                // leaves the dictionary empty, or if the node did not return it; both fall through
                // to the error tuple.
                if (m_attributes.ContainsKey(name))
                {
                    var container = m_attributes[name];

                    // The value is withheld when that attribute's own status is unsuccessful, even
                    // though the fetch as a whole succeeded.
                    return container.Status.IsSuccessful
                        ? new Tuple<Status, object>(container.Status, container.Value)
                        : new Tuple<Status, object>(container.Status, null);
                }
            }

            return new Tuple<Status, object>(new Status("Could not find attribute or bad status", StatusType.Error, false), null);
        }

        public async Task<Status> SetDataAsync(AttributeValue value)
        {
            var result = await OnSetAttributeValue(value);

            return result.Status;
        }

        private void PopulateContainers(ResultList<AttributeValue> attributeResults)
        {
            lock (m_subscriptionLock)
            {
                // Clearing happens before the status check, so a failed fetch leaves no stale
                // values behind.
                m_attributes.Clear();
                if (attributeResults.Status.IsSuccessful)
                {
                    foreach (var result in attributeResults.ItemsList)
                    {
                        // TryAdd keeps the first entry when the node returns a name twice.
                        m_attributes.TryAdd(
                            result.Data.Name,
                            new AttributeContainer(result.Data.Name, result.Status, result.Data.Value));
                        // Raised once per added attribute, while the lock is still held.
                        NotifyDataChangedEvent?.Invoke();
                    }
                }
            }
        }

        public event Action NotifyDataChangedEvent;

        public void UpdateData(string name, Status status, object value)
        {
            // Names not loaded by a fetch are ignored rather than added.
            if (m_attributes.ContainsKey(name))
            {
                m_attributes[name].UpdateValue(value, status);
            }
        }

        public Task<SingleResult<SubscriptionId>> SubscribeAsync(
            string name,
            IPublishing<PublishResult, SubscriptionGoneResult> callback,
            object publishState)
        {
            return Task.Factory.StartNew(
                () => BaseNode.Subscribe(name, callback, publishState),
                TaskCreationOptions.LongRunning);
        }

        public Task<SingleResult<string>> UnsubscribeAsync(string name, SubscriptionId subId)
        {
            return Task.Factory.StartNew(() => { return BaseNode.Unsubscribe(subId); }, TaskCreationOptions.LongRunning);
        }

        public async Task GetAllDataAsync(bool bRefresh)
        {
            // Only one caller reads the attributes; the others wait for the pending result.
            bool startRefresh = false;
            bool waitForRefresh = false;
            lock (m_subscriptionLock)
            {
                if (bRefresh)
                {
                    // A refresh request forces a new fetch, unless one is already running, in
                    // which case this caller joins it.
                    m_subscribed = true;
                }

                if (m_subscribed && m_bActiveSubscription)
                {
                    waitForRefresh = true;
                }
                else if (m_subscribed && !m_bActiveSubscription)
                {
                    startRefresh = true;
                    m_bActiveSubscription = true;
                    // The flag and the new source change under the same lock, so no caller can see
                    // the flag without the source it should await.
                    m_completionSource = new TaskCompletionSource<ResultList<AttributeValue>>();
                }
            }

            if (startRefresh)
            {
                // Captured locally so this fetch completes its own source even if a later refresh
                // replaces the field.
                var completionSource = m_completionSource;
                try
                {
                    var results = await GetAttributesAsync();
                    PopulateContainers(results);
                    lock (m_subscriptionLock)
                    {
                        m_bActiveSubscription = false;
                        // Cleared only on success, so after a failure the next call retries the
                        // fetch even without bRefresh.
                        m_subscribed = false;
                    }

                    completionSource.SetResult(results);
                }
                catch (Exception ex)
                {
                    lock (m_subscriptionLock)
                    {
                        m_bActiveSubscription = false;
                    }

                    // Waiters receive the same exception that the starting caller rethrows.
                    completionSource.TrySetException(ex);
                    throw;
                }
            }
            else if (waitForRefresh)
            {
                // If the fetch fails, this await throws the fetch's exception.
                await m_completionSource.Task;
            }
        }

        public void Dispose()
        {
            this.m_attributes.Clear();

            // Removes each handler one by one, and uses an empty array when none are attached.
            foreach (var callback in NotifyDataChangedEvent?.GetInvocationList() ?? new Delegate[] { })
            {
                this.NotifyDataChangedEvent -= (Action)callback;
            }
        }

        private ResultList<AttributeValue> OnSubscribe()
        {
            // Fetches the whole list in one node call, not one call per attribute.
            return BaseNode.GetAttributes(AttributesToAggregate);
        }
    }
}
