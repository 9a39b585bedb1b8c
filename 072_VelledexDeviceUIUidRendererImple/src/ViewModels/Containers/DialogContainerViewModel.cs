using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Command;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers
{
    /// <summary>
    /// A dialog of the UID: shown in its container as a button (one cell) that opens the dialog
    /// through the host's sub-window service, as a window container does.
    /// </summary>
    public sealed class DialogContainerViewModel : ContainerViewModel, IDialogContainerViewModel
    {
        private bool _disposed;

        public DialogContainerViewModel(IUidBase uidItem, ILogger logger, IActionNotificationService hostActionNotificationService, ILayoutManagerFactory layoutManagerFactory, IEventAggregator eventAggregator)
            : base(uidItem, logger, hostActionNotificationService, layoutManagerFactory, eventAggregator, false)
        {
            LaunchCommand = new RelayCommand(_ => Launch());
        }

        /// <summary>Opens the dialog.</summary>
        public ICommand LaunchCommand { get; private set; }

        /// <summary>Asks the host to open the dialog of this node; a failure is logged.</summary>
        public void Launch()
        {
            try
            {
                SubWindowLaunchNotificationCallback.Invoke(UidNode);
            }
            catch (Exception ex)
            {
                Logger.Log(new LogEntry($"[{GetType().Name}] Error: {ex}", System.Diagnostics.TraceEventType.Error));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                Task.Run(async () => await UnsubscribeAsync()).ConfigureAwait(false);
                SubWindowLaunchNotificationCallback = null;
                LaunchCommand = null;
            }

            _disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>A dialog takes one cell (its button).</summary>
        protected override void AssignSpanCount()
        {
            XSpanCount = 1;
            YSpanCount = 1;
        }
    }
}
