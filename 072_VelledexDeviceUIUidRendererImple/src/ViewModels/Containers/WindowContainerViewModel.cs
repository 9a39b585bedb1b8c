/*
 * Window container view model that stands in for a sub-window inside a layout: it always spans one
 * cell and, when launched, passes its UidNode to the host through
 * SubWindowLaunchNotificationCallback. LaunchCommand and Launch both lead to that callback, and
 * any exception it throws is logged rather than raised. Disposal starts unsubscription in the
 * background, clears the callback and command, then defers to the base class. It builds its layout
 * manager from LayoutRule through the factory.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Velledex.CCS.Async;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Command;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers
{
    public sealed class WindowContainerViewModel : ContainerViewModel, IWindowContainerViewModel
    {
        #region Private Instance Member Variables

        private object _updateLock = new object();

        private object _unsubscribeAllLock = new object();

        /// <summary>
        /// Set once Dispose has run, so later calls return at once.
        /// </summary>
        private bool _disposed;

        #endregion
        
        #region Constructors

        public WindowContainerViewModel(IUidBase uidItem, ILogger logger, IActionNotificationService hostActionNotificationService, ILayoutManagerFactory layoutManagerFactory, IEventAggregator eventAggregator)
            : base(uidItem, logger, hostActionNotificationService, layoutManagerFactory, eventAggregator, false)
        {
            // The command is created here so it exists before any view binds to it.
            Logger.Log(new LogEntry($"{GetType().Name}"));

            // Create command.
            LaunchCommand = new RelayCommand(OnLaunchCommand);
        }

        #endregion

        #region ISubWindowViewModel Implementation

        /// <inheritdoc cref="ISubWindowViewModel.LaunchCommand"/>
        public ICommand LaunchCommand { get; private set; }

        /// <inheritdoc cref="ISubWindowViewModel.Launch"/>
        public void Launch()
        {
            try
            {
                // If the callback is null, for example after Dispose, Invoke throws
                // NullReferenceException, which the catch below logs.
                SubWindowLaunchNotificationCallback.Invoke(UidNode);
            }
            catch (Exception ex)
            {
                Logger.Log(new LogEntry($"[{GetType().Name}] Error: {ex}", System.Diagnostics.TraceEventType.Error));
            }
        }

        /// <summary>
        /// Creates the Layout Manager for the ViewModel.
        /// </summary>
        public void CreateLayoutManager()
        {
            LayoutManager = LayoutManagerFactory.CreateLayoutManager(LayoutRule);
        }

        /// <summary>
        /// Unsubscribes and releases references held by this ViewModel.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // Unsubscription runs on the thread pool and is not awaited, so Dispose returns
                // before it completes.
                Task.Run(async () => await UnsubscribeAsync()).ConfigureAwait(false);

                // Perform clean-up to assist with garbage collection of related objects.
                SubWindowLaunchNotificationCallback = null;
                // Views bound to LaunchCommand see null after disposal and can no longer launch.
                LaunchCommand = null;
            }

            // The flag is set before base.Dispose runs, so a nested Dispose call from the base
            // returns early.
            _disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Set span to 1 x 1 always.
        /// </summary>
        protected override void AssignSpanCount()
        {
            // Force the Window Container to be 1 x 1.
            XSpanCount = 1;
            // Any span the base class would assign is overwritten here with one by one.
            YSpanCount = 1;
        }

        #endregion

        #region Private Implementation

        void OnLaunchCommand(object arg)
        {
            // The command parameter is ignored, and every execution takes the same path as Launch.
            Launch();
        }

        #endregion
    }
}
