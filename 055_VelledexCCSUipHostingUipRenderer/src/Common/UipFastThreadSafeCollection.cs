/*
 * An observable collection whose AddItem, RemoveItem and RemoveAllItems change it under a lock and
 * raise one Reset notification, with the change's own notification held back. Subscribers are kept
 * in a private delegate field that is updated without locks through compare-exchange loops. When a
 * notification is raised, each handler whose target is a WPF DispatcherObject on another thread is
 * run through that object's dispatcher; the rest run on the calling thread. A shared suspend flag
 * controls whether OnCollectionChanged raises anything at all.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading;
using System.Windows.Threading;

namespace Velledex.CCS.UipHosting.UipRenderer.Common
{
    public class UipFastThreadSafeCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Replaces the base event's storage, because the overridden accessors write here and
        /// OnCollectionChanged reads only this field.
        /// </summary>
        private NotifyCollectionChangedEventHandler eventHandler = null;
        /// <summary>
        /// While true, OnCollectionChanged raises nothing. Callers can suspend, make several
        /// changes, then call NotifyChanges to send one Reset.
        /// </summary>
        private bool suspend = false;
        private readonly Object _lock = new Object();
        public UipFastThreadSafeCollection()
        {
            suspend = false;
        }

        public UipFastThreadSafeCollection(List<T> list)
            : base(list)
        {
            suspend = false;
        }

        public override event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add
            {
                // Combines from a snapshot and stores the result only if the field still holds
                // that snapshot; otherwise it retries, so a subscription made at the same time on
                // another thread is kept.
                NotifyCollectionChangedEventHandler prev, curr;
                do
                {
                    prev = eventHandler;
                    NotifyCollectionChangedEventHandler next = (NotifyCollectionChangedEventHandler)Delegate.Combine(prev, value);
                    curr = Interlocked.CompareExchange(ref eventHandler, next, prev);
                } while (curr != prev);
            }
            remove
            {
                // Same retry loop as add; removing a handler that is not subscribed leaves the
                // list as it was.
                NotifyCollectionChangedEventHandler prev, curr;
                do
                {
                    prev = eventHandler;
                    NotifyCollectionChangedEventHandler next = (NotifyCollectionChangedEventHandler)Delegate.Remove(prev, value);
                    curr = Interlocked.CompareExchange(ref eventHandler, next, prev);
                } while (curr != prev);
            }
        }

        public void AddItem(T item)
        {
            lock (_lock)
            {
                // The base InsertItem raises its own Add notification; the suspend flag swallows
                // it, so subscribers see only the Reset.
                SuspendCollectionChangeNotification();
                this.InsertItem(this.Count, item);
                NotifyChanges();
            }
        }

        public void NotifyChanges()
        {
            // The flag has to be cleared first, or the Reset below would be swallowed like the
            // changes before it.
            ResumeCollectionChangeNotification();

            var e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            OnCollectionChanged(e);
        }

        public void RemoveItem(T item)
        {
            lock (_lock)
            {
                SuspendCollectionChangeNotification();
                // An item that is not in the collection changes nothing, but a Reset is still
                // raised.
                base.Remove(item);
                NotifyChanges();
            }
        }

        public void RemoveAllItems()
        {
            lock (_lock)
            {
                SuspendCollectionChangeNotification();
                this.Clear();
                NotifyChanges();
            }
        }

        public void ResumeCollectionChangeNotification()
        {
            suspend = false;
        }

        public void SuspendCollectionChangeNotification()
        {
            suspend = true;
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Holds the base reentrancy guard for as long as the handlers run.
            using (BlockReentrancy())
            {
                if (suspend)
                {
                    return;
                }

                // A local copy keeps the walk stable if another thread subscribes or unsubscribes
                // while it runs.
                var eventHandler = this.eventHandler;

                if (eventHandler == null)
                {
                    return;
                }

                Delegate[] delegates = eventHandler.GetInvocationList();

                // Walk thru invocation list

                for (int i = 0; i < delegates.Length; i++)
                {
                    var handler = delegates[i] as NotifyCollectionChangedEventHandler;
                    if (handler == null)
                    {
                        continue;
                    }
                    // A handler on a static method has a null Target, so it runs directly. A
                    // DispatcherObject that is on the current thread also runs directly; Invoke
                    // blocks until the handler has finished on its own thread.
                    var dispatcherObject = handler.Target as DispatcherObject;


                    // If the subscriber is a DispatcherObject and different thread

                    if (dispatcherObject != null && !dispatcherObject.CheckAccess())
                    {
                        // Invoke handler in the target dispatcher's thread
                        // Specifically, DispatcherPriority should set to "DataBind."	

                        dispatcherObject.Dispatcher.Invoke(DispatcherPriority.DataBind, handler, this, e);

                    }

                    else // Execute handler as is
                    {

                        // Handlers run here synchronously, as does Invoke above on the target
                        // dispatcher's thread.
                        handler(this, e);

                    }

                }
            }
        }
    }
}
