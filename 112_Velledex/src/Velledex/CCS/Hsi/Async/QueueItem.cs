/*
 * Wraps a queued value with a new unique id and timing data. The queuing time comes from the
 * constructor. MarkAsDequeued records when processing starts and how long the item waited.
 * MarkAsProcessed then records how long processing took. The two calls must come in that order.
 */
using System;

namespace Velledex.CCS.Hsi.Async
{
    public class QueueItem<T>
    {
        #region Member Fields/Properties
        // members
        private readonly T  item;
        public T Item
        {
            get
            {
                return item;
            }
        }

        private readonly System.Guid id;
        public System.Guid Id
        {
            get
            {
                return id;
            }
        }

        public QueueItem(T item, DateTime queuedTime)
        {
            this.item = item;
            // Every wrapper gets a new Guid, so the same value queued twice has two different ids.
            id   = System.Guid.NewGuid();

            // Callers should pass UTC, like the work queue does, because both Mark methods
            // subtract from DateTime.UtcNow.
            timeOfQueuing = queuedTime;
        }

        private readonly DateTime timeOfQueuing;
        public DateTime TimeOfQueuing
        {
            get
            {
                return timeOfQueuing;
            }
        }

        private DateTime timeOfProcessing;
        public DateTime TimeOfProcessing
        {
            get
            {
                return timeOfProcessing;
            }
            private set
            {
                timeOfProcessing = value;
            }
        }

        private TimeSpan timeQueued;
        public TimeSpan TimeQueued
        {
            get
            {
                return timeQueued;
            }
            private set
            {
                timeQueued = value;
            }
        }

        private TimeSpan timeProcessed;
        public TimeSpan TimeProcessed
        {
            get
            {
                return timeProcessed;
            }

            private set
            {
                timeProcessed = value;
            }
        }
        #endregion

         #region Processing state Methods
        public void MarkAsDequeued()
        {
            TimeOfProcessing = DateTime.UtcNow;
            // For example, an item queued at time t and dequeued at t+2s gets TimeQueued of 2s.
            TimeQueued = TimeOfProcessing - TimeOfQueuing;
        }

        public void MarkAsProcessed()
        {
            // If MarkAsDequeued was never called, TimeOfProcessing is still DateTime.MinValue and
            // this duration covers almost the whole calendar. If processing ends at t+5s after a
            // dequeue at t+2s, the result is 3s.
            TimeProcessed = DateTime.UtcNow - TimeOfProcessing;
        }
        #endregion
    }
}
