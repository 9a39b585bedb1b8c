/*
 * A thread-safe first-in, first-out queue of cancellable items. Enqueue wraps each item with its
 * UTC queuing time, appends it to the list and signals an async auto-reset event. DequeueAsync
 * takes the head if there is one; otherwise it waits once on that event and retries. Pending items
 * can be cancelled and removed one at a time by predicate, or all together on Dispose. The list is
 * the lock object for every access.
 */
using Velledex.CCS.Async;
using Velledex.CCS.Hsi.Async;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;


internal class CancellableWorkQueue<T> : IDisposable
    where T : ICancellable
{
    #region Member Fields/Properties
    // members
    private readonly List<QueueItem<T>>  queue      = new List<QueueItem<T>>();
    private readonly AsyncAutoResetEvent itemsEvent = new AsyncAutoResetEvent();

    public int GetCount()
    {
        var count = 0;

        lock (queue)
        {
            count = queue.Count;
        }

        return count;
    }
    #endregion

    #region Task procedures
    /// <summary>
    /// The lock is released before the await because Monitor is thread-affine and the continuation
    /// may resume on another thread.
    /// </summary>
    public async Task<QueueItem<T>> DequeueAsync()
    {
        bool lockTaken = false;

        try
        {
            Monitor.Enter(queue, ref lockTaken);

            if (queue.Count > 0)
            {
                var item = queue[0];

                queue.RemoveAt(0);

                return item;
            }
        }
        finally
        {
            if (lockTaken)
            {
                Monitor.Exit(queue);
            }
        }

        // Wait till more items are added.
        await this.itemsEvent.WaitAsync();

        // Reset so the finally block exits only a lock this second Enter actually took.
        lockTaken = false;

        try
        {
            Monitor.Enter(queue, ref lockTaken);

            if (queue.Count > 0)
            {
                var item = queue[0];

                queue.RemoveAt(0);

                return item;
            }
        }
        finally
        {
            if (lockTaken)
            {
                Monitor.Exit(queue);
            }
        }

        // Returns null if the queue is empty again after the single wait, for example when
        // TryCancelMatching or DrainItems removed the signalled item first, so callers must check
        // for null.
        return null;
    }
    #endregion

    #region Queue Methods
    public Task<QueueItem<T>> Enqueue(T item)
    {
        // The time is stamped before the lock is taken, so it records the call time rather than
        // the moment the item was added.
        var queueItem = new QueueItem<T>(item, DateTime.UtcNow);
        try
        {
            Monitor.Enter(queue);

            queue.Add(queueItem);

            // Let the consumer know that more items are avaialble.
            this.itemsEvent.Set();
        }
        finally
        {
            Monitor.Exit(queue);
        }

        return Task.FromResult(queueItem);
    }

    /// <summary>
    /// Only the first matching item is cancelled and removed. Its Cancel runs while the lock is
    /// held. The task is already completed when it is returned.
    /// </summary>
    public Task<bool> TryCancelMatching(Func<QueueItem<T>, bool> predicate)
    {
        lock (queue)
        {
            for (int i = 0; i < queue.Count; i++)
            {
                if (predicate(queue[i]))
                {
                    var item = queue[i].Item;

                    item.Cancel();

                    queue.RemoveAt(i);

                    return Task.FromResult(true);
                }
            }
        }

        return Task.FromResult(false);
    }

    public List<T> DrainItems()
    {
        lock (queue)
        {
            // Copies the items in queue order before clearing, so the caller owns a list that
            // later queue changes cannot alter.
            var result = queue.Select(x => x.Item).ToList();
            queue.Clear();

            return result;
        }
    }
    #endregion

    public void Dispose()
    {
        // DrainItems returns a copy, so each Cancel runs outside the lock.
        foreach (var ci in this.DrainItems())
        {
            ci.Cancel();
        }
    }
}
