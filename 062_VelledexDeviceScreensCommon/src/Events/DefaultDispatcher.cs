using System;
using System.Windows;
using System.Windows.Threading;

namespace Velledex.DeviceScreens.Common.Events
{
    /// <summary>
    /// An interface for a class that allows us to mock a WPF dispatcher in a unit test.
    /// </summary>
    public interface IDispatcherFacade
    {
        /// <summary>
        /// Executes a delegate asynchronously on the UI thread.
        /// </summary>
        /// <param name="method">A delegate to a method that takes no parameters.</param>
        /// <param name="arg"> An argument for the delegate, or null.</param>
        void BeginInvoke(Delegate method, object arg);
    }

    /// <summary>
    /// An implementation of <see cref="IDispatcherFacade"/> that'll do
    /// the actual UI Thread marshaling.
    /// </summary>
    public class DefaultDispatcher : IDispatcherFacade
    {
        /// <summary>
        /// Executes a delegate asynchronously on the UI thread.
        /// </summary>
        /// <param name="method">A delegate to a method that takes no parameters.</param>
        /// <param name="arg"> An argument for the delegate, or null.</param>
        public void BeginInvoke(Delegate method, object arg)
        {
            // Checking if the current Application.OnStartup is called. 
            // How that could happen? 
            //  When there're 2 or more 2 instance of Perspective, and each of them is 
            //  subscribing to an event that is handled through BeginInvoke (like device 
            //  scan).  When the second instance is launched, OnStartup is called again.
            //  The check will prevent the app from crash from Invoke on a deleted object.
            if (Application.Current == null)
                return;

            // Queued at Normal priority and not awaited, so the caller returns before the delegate
            // runs and any exception it throws surfaces on the dispatcher, not here.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, method, arg);
        }
    }
}
