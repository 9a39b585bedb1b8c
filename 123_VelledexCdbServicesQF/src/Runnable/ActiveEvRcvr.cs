/*
 * Provides the base for runnables that receive events and run on a thread. It keeps the priority
 * and run level and holds the optional bound thread. It passes Schedule, Yield and event-list
 * disposal on to that thread. While no thread is bound, Schedule and Yield do nothing and event
 * lists are disposed locally. The default EventIn enters each event and then rejects it.
 */
namespace Velledex.CdbServices.QF.Runnable
{
    using Interfaces;
    using QF.Operations;
    using OOO;
    using static LinkList.Circ.Single;

    public abstract class ActiveEvRcvr : IActiveEvRcvr
    {
        public class priority
        {
            public const byte HIGHEST = (0);
            public const byte LOWEST = (255);
        }
        public class runLevel
        {
            public const byte HIGHEST = (0);
            public const byte LOWEST = (255);

            /// <summary>
            /// Run levels: 0 is shutdown, 1 to 31 kernel, 32 to 255 user; new receivers default to
            /// USER_HIGHEST (32).
            /// </summary>
            public const byte SHUTDOWN = (0);
            public const byte KERNEL_HIGHEST = (1);
            public const byte KERNEL_LOWEST = (31);

            public const byte USER_HIGHEST = (32);
            public const byte USER_LOWEST = (255);
        }

        protected IThread_IRunnable my_Thread;
        public byte Priority { get; private set; }
        public byte RunLevel { get; private set; }

        protected ActiveEvRcvr(byte priority, byte runLevel = runLevel.USER_HIGHEST)
        {
            my_Thread = null;
            Priority = priority;
            RunLevel = runLevel;
        }

        public virtual void Bind(IThread_IRunnable thread)
        {
            my_Thread = thread;
        }

        public virtual void Unbind()
        {
            // The thread obtained here, if any, is asked to Yield this runnable with a fresh order
            // object.
            IThread_IRunnable my_thread = GetAndClear.Exec(ref my_Thread);
            if (my_thread != null)
            {
                my_thread.Yield(this, new Object());
            }
        }

        public virtual void StartBehavior()
        {
        }

        public virtual void EndBehavior()
        {
        }

        public abstract void Execute();

        public void Schedule(Object order)
        {
            // The field is read once into a local, so the null check and the call use the same
            // reference even if Unbind runs meanwhile.
            IThread_IRunnable my_thread = my_Thread;
            if (my_thread != null)
            {
                my_thread.Schedule(this, order);
            }
        }

        public void Yield(Object order)
        {
            IThread_IRunnable my_thread = my_Thread;
            if (my_thread != null)
            {
                my_thread.Yield(this, order);
            }
        }

        public void DisposeEventList(List<Event.Object> LIST_Events)
        {
            IThread_IRunnable my_thread = my_Thread;
            if (my_thread != null)
            {
                my_thread.DisposeEventList(LIST_Events);
            }
            else
            {
                // Without a bound thread the list is disposed here through a local
                // DisposeEventList instance.
                QF.Thread.Event.DisposeEventList _EventRecycler = new QF.Thread.Event.DisposeEventList(LIST_Events);
                _EventRecycler.Dispose();
            }
        }

        public virtual bool EventIn(Event.Object ev)
        {
            ev.LC_Enter(EventIn);
            return ev.LC_Reject(EventIn);
        }
    }
}
