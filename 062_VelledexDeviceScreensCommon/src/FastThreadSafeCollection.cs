using System;
using System.Collections.Specialized;
using System.Windows.Threading;
using Velledex.DeviceScreens.Common.Logging;
using Velledex.CCS.Common.Data;

namespace Velledex.DeviceScreens.Common
{
    // This class removes the need to construct a temporary collection
    // if the ItemsSource is being set from a background thread.
    // At the time of change, spinning a window or calling a BusyAction
    // will result in the ObservableCollection requiring a separate Dispatcher
    public partial class FastThreadSafeCollection<T> : System.Collections.ObjectModel.ObservableCollection<T>, IDisposable
    {
        /// <summary>
        /// Guards the AddItem, RemoveItem and RemoveAllItems sequences so two threads cannot
        /// interleave their suspend, change and resume steps.
        /// </summary>
        readonly object objLock = new object();

        public FastThreadSafeCollection()
            : base()
        {
            _suspendNotification = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FastThreadSafeCollection{T}"/> class 
        /// that contains elements copied from the specified list
        /// </summary>
        /// <param name="list">The list whose elements are copied to the new list.</param>
        /// <remarks>The elements are copied onto the <see cref="FastThreadSafeCollection{T}"/> in the
        /// same order they are read by the enumerator of the list.</remarks>.
        /// <exception cref="ArgumentNullException"> list is a null reference </exception>
        public FastThreadSafeCollection(System.Collections.Generic.List<T> list)
            : base(list)
        {
            _suspendNotification = false;
        }

        #region Public Interface

        /// <summary>
        /// Overriding the event stores its subscribers here, which is what lets OnCollectionChanged
        /// walk them one by one and pick each one's thread.
        /// </summary>
        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Adds the Item Item to the collection
        /// </summary>
        public void AddItem(T item)
        {
            lock (objLock)
            {
                // Suspending first makes the per-item event from InsertItem return early, so
                // listeners only see the single Reset raised by NotifyChanges.
                SuspendCollectionChangeNotification();
                InsertItem(Count, item);
                // Called inside the lock so the flag is cleared before another caller can suspend
                // it again.
                NotifyChanges();
            }
        }

        /// <summary>
        /// Notifies the GUI of any changes made using Items.Add and Items.Remove
        /// </summary>
        public void NotifyChanges()
        {
            //clean-up
            ResumeCollectionChangeNotification();
            // Reset is sent rather than a precise Add or Remove, because the item-level event was
            // swallowed while notifications were suspended.
            var e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            OnCollectionChanged(e);
        }

        /// <summary>
        /// Remove a single Item from the collection
        /// </summary>
        public void RemoveItem(T item)
        {
            lock (objLock)
            {
                SuspendCollectionChangeNotification();
                // Remove returns false for an item that is not present; a Reset is still raised
                // afterwards.
                Remove(item);
                NotifyChanges();
            }
        }

        /// <summary>
        ///     Clears the collection
        /// </summary>
        public void RemoveAllItems()
        {
            lock (objLock)
            {
                SuspendCollectionChangeNotification();
                Clear();
                NotifyChanges();
            }
        }

        /// <summary>
        /// Resumes NotifyChanges
        /// </summary>
        public void ResumeCollectionChangeNotification()
        {
            _suspendNotification = false;
        }

        /// <summary>
        /// Suspends NotifyChanges
        /// </summary>
        public void SuspendCollectionChangeNotification()
        {
            _suspendNotification = true;
        }

        #endregion


        /// <summary>
        /// Raises the CollectionChanged event.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // While this block runs, the base class rejects changes made from inside a handler
            // that is called synchronously, including handlers invoked on another dispatcher.
            using (BlockReentrancy())
            {
                // Set while a locked change is in progress, so the base class's own change event
                // is dropped until NotifyChanges clears the flag.
                if (_suspendNotification) return;
                var eventHandler = CollectionChanged;
                if (eventHandler == null) return;
                var delegates = eventHandler.GetInvocationList();
                // Walk through invocation list
                for (var i = 0; i < delegates.Length; i++)
                {
                    NotifyCollectionChangedEventHandler handler = (NotifyCollectionChangedEventHandler)delegates[i];
                    // Subscribers that are not DispatcherObjects, or are on the current thread,
                    // are called directly on the calling thread.
                    DispatcherObject dispatcherObject = handler.Target as DispatcherObject;
                    // If the subscriber is a DispatcherObject and different thread
                    if (dispatcherObject != null && dispatcherObject.CheckAccess() == false)
                    {
                        // Invoke handler in the target dispatcher's thread
                        dispatcherObject.Dispatcher.Invoke(DispatcherPriority.DataBind, handler, this, e);
                    }
                    else
                    {
                        // Execute handler as is
                        handler(this, e);
                    }
                }
            }
        }

        #region Private Interface

        private bool _suspendNotification;

        #endregion
    }
}
