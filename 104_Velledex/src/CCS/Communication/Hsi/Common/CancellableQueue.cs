namespace Velledex.CCS.Communication.Hsi.Common
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>
    ///     Thread safe Queue Implementation supporting priorities and On demand cancellation.
    /// </summary>
    /// <typeparam name="T">Generic to store in Queue.  Could be a Work Item or Work Item wrapper.</typeparam>
    public class CancellableQueue<T>
    {
        /// <summary>
        /// Builds a sort key from the priority followed by an insertion counter, both as 16 hex
        /// digits, so equal priorities dequeue in arrival order. Example: priority 2 as the third
        /// item gives "0000000000000002" + "0000000000000003".
        /// </summary>
        private string GetPriorityString(uint priority)
        {
            // Incremented before use, so the first key after a reset ends in 1. Keys stay unique
            // while the counter does not wrap around.
            this.increment++;
            return priority.ToString("X16") + this.increment.ToString("X16");
        }

        private uint increment;

        private object lockObject;

        /// <summary>
        /// Ordinal order of the fixed-width hex keys matches numeric order, so Keys[0] is always
        /// the lowest priority value, inserted earliest.
        /// </summary>
        private SortedList<string, T> privateQueue;

        /// <summary>
        ///     Standard constructor for implementation.
        /// </summary>
        public CancellableQueue()
        {
            privateQueue = new SortedList<string, T>();
            lockObject = new object();
            lock (lockObject)
            {
                increment = 0;
            }
        }

        #region Public methods

        /// <summary>
        ///     Returns the size of the Queue (can be 0)
        /// </summary>
        /// <returns>Returns the size of the Queue (can be 0)</returns>
        public int Count()
        {
            // Read without taking the lock.
            return privateQueue.Count;
        }

        /// <summary>
        ///     Adds a new item to the Queue with a priority
        /// </summary>
        /// <param name="t">Type being placed on the Queue</param>
        /// <param name="priority">Priority of the item to be processed.  Lower == sooner</param>
        public void Enqueue(T t, uint priority)
        {
            lock (lockObject)
            {
                string priorityString = GetPriorityString(priority);
                privateQueue.Add(priorityString, t);
            }
        }

        /// <summary>
        ///     Takes first item off the Queue (if exists) and removes it.
        /// </summary>
        /// <returns>Returns the next item in priority order</returns>
        public T Dequeue()
        {
            // On an empty queue Keys[0] throws instead of returning this default.
            T result = default(T);

            lock (lockObject)
            {
                T topObj = privateQueue[privateQueue.Keys[0]];
                privateQueue.Remove(privateQueue.Keys[0]);
                // The counter is reset only once the queue is empty, so later keys can never sort
                // before items still waiting.
                if (privateQueue.Count <= 0)
                {
                    increment = 0;
                }
                result = topObj;
            }

            return result;
        }

        /// <summary>
        ///     Peeks item at front of Queue
        /// </summary>
        /// <returns>Item at top of the Queue, but leaves in Queue</returns>
        public T Peek()
        {
            T result = default(T);

            lock (lockObject)
            {
                // Throws when the queue is empty, as Dequeue does.
                result = privateQueue[privateQueue.Keys[0]];
            }

            return result;
        }

        /// <summary>
        ///     Indexer allows caller to check items in Queue by index.
        /// </summary>
        /// <param name="index">0 corresponding to start of Queue, Count() - 1 for end of Queue.</param>
        public T this[int index]
        {
            get
            {
                // Reads under the lock. Indexes follow priority order, not insertion
                // order.
                lock (lockObject)
                {
                    return privateQueue[privateQueue.Keys[index]];
                }
            }
        }

        /// <summary>
        ///     Removes item from the Queue
        /// </summary>
        /// <param name="index">Index of item to be removed</param>
        public void RemoveAt(int index)
        {
            lock (lockObject)
            {
                // An index outside 0 to Count() - 1 throws.
                privateQueue.Remove(privateQueue.Keys[index]);
                if (privateQueue.Count <= 0)
                {
                    increment = 0;
                }
            }

            return;
        }

        /// <summary>
        ///     Removes all items in the Queue
        /// </summary>
        public void Clear()
        {
            lock (lockObject)
            {
                privateQueue.Clear();
                increment = 0;
            }
        }

        #endregion
    }
}
