using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Velledex.Utilities.Common.Events
{
    /// <summary>
    /// Queues a delegate with one argument to the UI thread.
    /// </summary>
    public interface IDispatcherFacade
    {
        void BeginInvoke(Delegate method, object arg);
    }

    /// <summary>
    /// Queues through the synchronization context of the subscribing thread; on a WPF UI thread
    /// that context posts to the thread's Dispatcher.
    /// </summary>
    internal sealed class SynchronizationContextDispatcher : IDispatcherFacade
    {
        private readonly SynchronizationContext context;

        public SynchronizationContextDispatcher(SynchronizationContext context)
        {
            this.context = context;
        }

        public void BeginInvoke(Delegate method, object arg)
        {
            context.Post(state => method.DynamicInvoke(state), arg);
        }
    }

    /// <summary>
    /// Queues to the Dispatcher of the WPF application, for subscriptions made on a thread
    /// without a synchronization context. Without an application there is no UI thread, and the
    /// call is dropped.
    /// </summary>
    internal sealed class ApplicationDispatcher : IDispatcherFacade
    {
        public void BeginInvoke(Delegate method, object arg)
        {
            Application application = Application.Current;
            if (application != null)
            {
                application.Dispatcher.BeginInvoke(DispatcherPriority.Normal, method, arg);
            }
        }
    }
}
