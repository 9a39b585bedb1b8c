/*
 * Wraps an action node as a menu entry that becomes launchable only after its label has been read.
 * InitializeDataAsync runs the label lookup on a thread-pool task, under a lock. On success it
 * installs a relay command that calls Launch and marks the item Enabled. Launch, under a second
 * lock, builds an invoke specifier for the single wrapped action and queues it with DoWork as the
 * background work. When the work argument is a ClientInvokeActionSpecifier, DoWork invokes it
 * through the host notification service; failures in initialization, launch and the worker are
 * logged, not rethrown.
 */
namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.MenuContainedItems
{
    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Client.Interfaces.Results;
    using Velledex.CCS.Common.Actions;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.DeviceUI.UidRenderer.Common;
    using Velledex.DeviceUI.UidRenderer.Common.Behaviors;
    using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.Utilities.Common;
    using Velledex.Utilities.Common.Command;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading.Tasks;

    /// <summary>Defines the <see cref="MenuContainedActionViewModel" /> class.</summary>
    public class MenuContainedActionViewModel : MenuContainedItemViewModel, IActionStateNotification
    {
        /// <summary>Defines the mutexLaunch.</summary>
        private readonly object mutexLaunch = new object();

        /// <summary>Defines the mutexInitialize.</summary>
        private readonly object mutexInitialize = new object();

        /// <summary>Defines the hostActionNotificationService.</summary>
        private readonly IActionNotificationService hostActionNotificationService;

        /// <summary>Defines the uidAction.</summary>
        private IUidAction uidAction;

        /// <summary>Initializes a new instance of the <see cref="MenuContainedActionViewModel" /> class.</summary>
        /// <param name="uidItem">The uidItem<see cref="IUidBase" />.</param>
        /// <param name="logger">The logger<see cref="ILogger" />.</param>
        /// <param name="hostActionNotificationService">The hostActionNotificationService<see cref="IActionNotificationService" />.</param>
        /// <param name="view">The view<see cref="ViewDataSource" />.</param>
        public MenuContainedActionViewModel(
            IUidBase uidItem,
            ILogger logger,
            IActionNotificationService hostActionNotificationService,
            ViewDataSource view)
            : base(uidItem, logger, hostActionNotificationService, view)
        {
            // Kept here as well as passed to the base class because DoWork calls the service
            // directly.
            this.hostActionNotificationService = hostActionNotificationService;
            // Both a null item and an item that is not an IUidAction are reported as
            // ArgumentNullException; the cast below depends on this check.
            if (uidItem == null || !(uidItem is IUidAction))
            {
                throw new ArgumentNullException(nameof(uidItem));
            }

            this.uidAction = (IUidAction)uidItem;
        }

        /// <summary>The InitializeDataAsync.</summary>
        /// <returns>The <see cref="Task{TResult}" />.</returns>
        public override async Task<Status> InitializeDataAsync()
        {
            Status status = null;

            try
            {
                // If the lookup throws, status stays null, so callers receive null rather than an
                // error Status.
                status = await Task.Run(() => this.InternalInitializeData());
                // A null or unsuccessful status leaves LaunchCommand and State unchanged, so the
                // item gets no launch command from this method.
                if (status?.IsSuccessful == true)
                {
                    this.LaunchCommand = new RelayCommand(this.MenuContainedActionViewModel_Completed);
                    this.State = ItemState.Enabled;
                }
            }
            catch (Exception ex)
            {
                // The entry is labelled with whatever Label holds at the time of failure, which
                // may still be unset.
                var logEntry = new ContainerLogEntry(this.Label, $"{this.GetType().Name} InitializeDataAsync failed.", System.Diagnostics.TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(logEntry);
            }

            return status;
        }

        /// <summary>The InternalInitializeData.</summary>
        /// <param name="uidItem">The uidItem<see cref="IUidBase" />.</param>
        /// <returns>The <see cref="Status" />.</returns>
        private Status InternalInitializeData(IUidBase uidItem)
        {
            Status status = null;

            // Serializes concurrent initializations so Label, State and the returned status come
            // from one lookup at a time.
            lock (this.mutexInitialize)
            {
                // The cast assumes the action node also implements IBaseNode; if it does not, the
                // InvalidCastException is caught and logged by InitializeDataAsync.
                var content = ((IBaseNode)(IUidAction)uidItem).GetAttribute("Label");
                if (content != null && content.Status.IsSuccessful)
                {
                    if (content.Data.Value != null)
                    {
                        this.Label = content.Data.Value.ToString();
                    }
                    else
                    {
                        // A successful read with a null value still counts as success: the label
                        // falls back to "Method" and the read's own status is returned.
                        this.Label = "Method";
                    }

                    status = content.Status;
                }
                else
                {
                    // When content is null, the inner status list below holds a single null entry.
                    this.State = ItemState.Disabled;

                    // The failure status nests the lookup's status, so callers can see why the
                    // label read failed.
                    status = new Status("Unsuccessful GetContent(...) result.", StatusType.Error, new List<Status> { content != null ? content.Status : null }, false);
                }
            }

            return status;
        }

        /// <summary>The Launch.</summary>
        public void Launch()
        {
            try
            {
                lock (this.mutexLaunch)
                {
                    if (this.uidAction != null)
                    {
                        // "Parameter" is used only when Label is null or empty, for example when
                        // Launch runs before a successful initialization.
                        var actionName = !string.IsNullOrEmpty(this.Label) ? this.Label : "Parameter";
                        // A new behavior is created on every launch and replaces the previous one
                        // in RendererBehavior.
                        this.RendererBehavior = new DefaultOnlineRendererBehavior();
                        // Passes this instance as the state-notification target; its UpdateState
                        // is empty, so state changes are not acted on here.
                        var invokeActionSpecifier = new DiscreetInvokeActionSpecifier(actionName, new List<IUidAction> { this.uidAction }, this, this.RendererBehavior);
                        Action<DoWorkEventArgs> doWork = this.DoWork;
                        // The completion handler does nothing, so completion and errors are not
                        // reported back through it.
                        Action<RunWorkerCompletedEventArgs> completed = e => { };
                        this.QueueWork(invokeActionSpecifier, doWork, completed);
                    }
                }
            }
            catch (Exception ex)
            {
                this.Logger.Log(new LogEntry($"[{this.GetType().Name}] Error: {ex}", System.Diagnostics.TraceEventType.Error));
            }
        }

        /// <summary>Defines the <see cref="DoWork" />.</summary>
        /// <param name="e">The e<see cref="DoWorkEventArgs" />.</param>
        private void DoWork(DoWorkEventArgs e)
        {
            try
            {
                // Any argument that is not a ClientInvokeActionSpecifier is skipped silently, with
                // nothing logged.
                var actionSpecifier = e.Argument as ClientInvokeActionSpecifier;
                if (actionSpecifier != null)
                {
                    // The callback is empty; calling EndInvokeActions right away makes the
                    // invocation synchronous on the worker thread.
                    IAsyncResult asyncResult = this.hostActionNotificationService.BeginInvokeActions(actionSpecifier, new AsyncCallback(result => { }), null);
                    this.hostActionNotificationService.EndInvokeActions(asyncResult);
                }
            }
            catch (Exception ex)
            {
                this.Logger.Log(new LogEntry(string.Format("An exception occurred while showing the Action View. Exception: {0}", ex), System.Diagnostics.TraceEventType.Error));
            }
        }

        /// <summary>The UpdateState.</summary>
        /// <param name="actionId">The actionId<see cref="ActionId" />.</param>
        /// <param name="actionState">The actionState<see cref="ActionStateEnum" />.</param>
        /// <param name="actionType">The actionType<see cref="ActionTypeEnum" />.</param>
        /// <param name="clientState">The clientState<see cref="object" />.</param>
        public void UpdateState(ActionId actionId, ActionStateEnum actionState, ActionTypeEnum actionType, object clientState)
        {
        }

        /// <summary>The InternalInitializeData.</summary>
        /// <returns>The <see cref="Status" />.</returns>
        private Status InternalInitializeData()
        {
            // Reads the action stored by the constructor, which is non-null unless changed
            // afterwards.
            return this.InternalInitializeData(this.uidAction);
        }

        /// <summary>The MenuContainedActionViewModel_Completed.</summary>
        /// <param name="sender">The sender<see cref="object" />.</param>
        private void MenuContainedActionViewModel_Completed(object sender)
        {
            // The command parameter is ignored; each execution queues a new launch.
            this.Launch();
        }
    }
}
