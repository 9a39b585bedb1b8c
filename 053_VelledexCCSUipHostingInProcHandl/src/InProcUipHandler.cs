/*
 * Hosts one UIP window in the current process for a single system. The constructor checks its
 * dependencies, records the identity and starts the launch on a thread-pool task, so it returns
 * before any window exists. The launch builds a shell view model through the factory and creates
 * and shows the view on the dispatcher thread. It then reports an open notification. Closing
 * starts either from the host through CloseUipAsync or from the UIP through OnUipClosingAsync.
 * Each path reports a close notification and closes the view on the dispatcher. The view model,
 * the view and uipInstanceId are written on pool threads and on the dispatcher thread.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.UipHosting.InProc.Handler.Logging;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Views;

using UipInstanceId = Velledex.CCS.UipHosting.UipRenderer.Interfaces.UipInstanceId;

namespace Velledex.CCS.UipHosting.InProc.Handler
{
    /// <summary>
    /// Passes itself twice to the view model factory, so the window's closing and error
    /// notifications come back to OnUipClosingAsync and OnUipErrorAsync.
    /// </summary>
    public class InProcUipHandler : IUipHandler, IUipClosingCallback, IUipErrorCallback
    {
        private readonly Dispatcher m_Dispatcher;
        private readonly ILogger m_Logger;

        private readonly IUipWindowViewModelFactory m_UipWindowViewModelFactory;
        private readonly IUipLauncherFactory m_InProcUipLauncherFactory;

        /// <summary>
        /// Mapped from the UipContext argument: UipContext.None gives Context.None, and every other
        /// value gives Context.Specific.
        /// </summary>
        private readonly global::Fdi.Dtm.Ui.Context m_Context;

        private readonly CallContext m_CallContext;

        private readonly INotificationService m_NotificationService;
        private readonly IUipInformationProvider m_UipInformationProvider;

        /// <summary>
        /// Stays null until the background launch has created it, as does the view below.
        /// </summary>
        private IUipWindowShellViewModel m_UipWindowShellViewModel;
        private UipWindowShellView m_UipWindowShellView;

        private readonly string m_Label;
        private readonly LaunchSource m_LaunchSource;
        private readonly ILockManager m_InternalLockManager;

        /// <summary>
        /// Assigned by casting the constructor's IUipLauncher, so a launcher of another type throws
        /// InvalidCastException there. It is distinct from the launcher the factory creates in
        /// InitializeUIP, and is only used to report window exit in OnUipClosingAsync.
        /// </summary>
        private InProcUipLauncher m_InProcUipLauncher;

        private SystemId systemId;
        public SystemId SystemId
        {
            get { return systemId; }
            private set
            {
                systemId = value;
            }
        }

        private Guid uipId;
        public Guid UipId
        {
            get { return uipId; }
            private set
            {
                uipId = value;
            }
        }

        /// <summary>
        /// Starts as a UipInstanceId built from uipId and is later replaced by the view model's id,
        /// both in CreateAndShowUipWindow and in ShowUipWindow.
        /// </summary>
        private IUipInstanceId uipInstanceId;
        public IUipInstanceId UipInstanceId
        {
            get { return uipInstanceId; }
        }

        public InProcUipHandler(
            SystemId systemId,
            Guid uipId,
            UipContext uipContext,
            CallContext callContext,
            IUipWindowViewModelFactory uipWindowViewModelFactory,
            IUipLauncherFactory uipLauncherFactory,
            INotificationService notificationService,
            IUipInformationProvider uipInformationProvider,
            Dispatcher dispatcher,
            ILogger logger,
            string label,
            LaunchSource launchSource,
            ILockManager internalLockManager,
            IUipLauncher uipLauncher)
        {
            // Only reference arguments are checked; uipLauncher is cast without a check, so a null
            // launcher is stored as null.
            if (systemId == null)
            {
                throw new ArgumentNullException("systemId");
            }

            if (callContext == null)
            {
                throw new ArgumentNullException("callContext");
            }

            if (uipWindowViewModelFactory == null)
            {
                throw new ArgumentNullException("uipWindowViewModelFactory");
            }

            if (uipLauncherFactory == null)
            {
                throw new ArgumentNullException("uipLauncherFactory");
            }

            if (notificationService == null)
            {
                throw new ArgumentNullException("notificationService");
            }

            if (uipInformationProvider == null)
            {
                throw new ArgumentNullException("uipInformationProvider");
            }

            if (dispatcher == null)
            {
                throw new ArgumentNullException("dispatcher");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (label == null)
            {
                throw new ArgumentNullException("label");
            }

            if (internalLockManager == null)
            {
                throw new ArgumentNullException("internalLockManager");
            }

            SystemId = systemId;
            UipId = uipId;
            uipInstanceId = new UipInstanceId(uipId);

            m_Dispatcher = dispatcher;
            m_Logger = logger;

            m_CallContext = callContext;

            m_NotificationService = notificationService;
            m_UipInformationProvider = uipInformationProvider;
            m_UipWindowViewModelFactory = uipWindowViewModelFactory;
            m_InProcUipLauncherFactory = uipLauncherFactory;
            m_Context = uipContext == UipContext.None
? global::Fdi.Dtm.Ui.Context.None
: global::Fdi.Dtm.Ui.Context.Specific;

            m_Label = label;
            m_LaunchSource = launchSource;
            m_InternalLockManager = internalLockManager;
            m_InProcUipLauncher = (InProcUipLauncher)uipLauncher;

            // Fire-and-forget: nothing awaits this task, and InitializeUIP logs its own exceptions
            // rather than faulting it.
            Task.Run(() => LaunchWindow());
        }


        /// <summary>
        /// Runs synchronously and always returns a completed task, even when creating the view
        /// model fails; such failures are only logged.
        /// </summary>
        private Task InitializeUIP()
        {
            try
            {
                // Each launch asks the factory for a new launcher and hands it to the view model.
                IUipLauncher inProcUipLauncher = m_InProcUipLauncherFactory.Create();

                m_UipWindowShellViewModel = m_UipWindowViewModelFactory.Create(
                SystemId,
                uipInstanceId,
                m_Context,
                m_CallContext,
                this,
                this,
                inProcUipLauncher,
                m_LaunchSource,
                m_InternalLockManager,
                m_Label);

                // ContinueWith without options runs ReportOpenUipEvent whether ShowUipWindow
                // completed or faulted; the task passed in is not inspected.
                Task.Run(() => ShowUipWindow()).ContinueWith(_ => ReportOpenUipEvent(_));
            }
            catch (Exception e)
            {
                var logEntry = new InProcUipHostingLogEntry("An exception occurred while Initializing the UIP Window", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                m_Logger.Log(logEntry);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Closing is never vetoed; no state is checked.
        /// </summary>
        public Task<bool> CanCloseUipAsync()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Reports the close notification first, then closes the view on the dispatcher and awaits
        /// that operation. The close notification is reported even when the window was never shown.
        /// Failures while reporting are logged and do not stop the close.
        /// </summary>
        public async Task<CloseUipResult> CloseUipAsync()
        {
            CloseUipResult response = null;
            try
            {
                try
                {
                    var logEntry = new InProcUipHostingLogEntry("Reporting the CloseUipNotificationEvent", TraceEventType.Information);
                    m_Logger.Log(logEntry);
                    ReportCloseUipEvent();
                }
                catch (Exception ex)
                {
                    var logEntry = new InProcUipHostingLogEntry("An exception occurred while triggering the OpenUipNotificationEvent", TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Exception", ex);
                    m_Logger.Log(logEntry);
                }

                // Set before the dispatcher call. The action below catches and logs its own
                // exceptions, so a failing Close() still returns Success. FailedToCloseDtmUi is
                // returned only when something escapes to the outer catch, such as BeginInvoke
                // itself.
                response = new CloseUipResult(new Status(UipErrorCodes.Success, StatusType.Completed, true));

                // call UipWindowShellView.Close()
                await m_Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
                {
                    try
                    {
                        var logEntry = new InProcUipHostingLogEntry("Calling UipWindowShellView.Close() from the CloseUipAsync() method...", TraceEventType.Information);
                        m_Logger.Log(logEntry);

                        m_UipWindowShellView.Close();
                    }
                    catch (Exception ex)
                    {
                        var logEntry = new InProcUipHostingLogEntry("An exception occurred while Closing the UIP Window", TraceEventType.Error);
                        logEntry.ExtendedProperties.Add("Exception", ex);
                        m_Logger.Log(logEntry);
                    }
                }));
            }
            catch (Exception e)
            {
                var logEntry = new InProcUipHostingLogEntry("An exception occurred while Closing the UIP Window", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                m_Logger.Log(logEntry);

                response = new CloseUipResult(new Status(UipErrorCodes.FailedToCloseDtmUi, StatusType.Completed, false));
            }
            return response;
        }

        /// <summary>
        /// The cast and the first log line run outside the try block, so an id of another
        /// IUipInstanceId implementation throws to the caller. An id that doesn't match this
        /// handler is ignored. Success is returned in every case that reaches the end. The
        /// dispatcher call is not awaited, so the method returns before the window has closed.
        /// </summary>
        public Task<Status> OnUipClosingAsync(SystemId systemId, IUipInstanceId uipInstanceId)
        {
            var targetUipInstanceId = (UipInstanceId)uipInstanceId;

            var logEntry = new InProcUipHostingLogEntry($"Notification that the Uip [UipId: {targetUipInstanceId.UipId.ToString()} UipInstanceId: {targetUipInstanceId.InstanceId.ToString()} can now be closed.", systemId, UipId, TraceEventType.Information);
            m_Logger.Log(logEntry);

            try
            {
                // Compares against the current field, which by now may hold the view model's id
                // rather than the one built in the constructor.
                if (targetUipInstanceId.Equals(UipInstanceId))
                {
                    ReportCloseUipEvent();

                    m_Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
                        {
                            try
                            {
                                logEntry = new InProcUipHostingLogEntry("Calling UipWindowShellView.Close() from the OnUipClosingAsync()...", TraceEventType.Information);
                                m_Logger.Log(logEntry);

                                m_UipWindowShellView.Close();
                                // Runs after Close(), and passes the callback's systemId argument
                                // rather than the SystemId property.
                                m_InProcUipLauncher.OnUipWindowExit(systemId);
                            }
                            catch (Exception ex)
                            {
                                logEntry = new InProcUipHostingLogEntry("An exception occurred while Closing the UIP Window", TraceEventType.Error);
                                logEntry.ExtendedProperties.Add("Exception", ex);
                                m_Logger.Log(logEntry);
                            }
                        }));
                }
            }
            catch (Exception e)
            {
                logEntry = new InProcUipHostingLogEntry($"An exception occurred while attempting to close the UIP Window [UipId: {targetUipInstanceId.UipId.ToString()} UipInstanceId: {targetUipInstanceId.InstanceId.ToString()} can now be closed.", systemId, UipId, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                m_Logger.Log(logEntry);
            }

            return Task.FromResult(new Status(UipErrorCodes.Success, StatusType.Completed, true));
        }

        /// <summary>
        /// Exceptions propagate. CloseUipAsync catches and logs them. In OnUipClosingAsync the
        /// outer catch takes them, so the window close is then skipped.
        /// </summary>
        private void ReportCloseUipEvent()
        {
            var closeUipNotificationEvent = new CloseUipNotificationEvent(m_CallContext, SystemId, m_Label);
            m_NotificationService.ReportNotification(closeUipNotificationEvent);
        }

        // called from uip when can't be launched.
        public async Task OnUipErrorAsync(IUipErrorInformation uipErrorNotification)
        {
            // MessageBox.Show is modal, so the awaited task completes only after the message is
            // dismissed on the UI thread.
            await m_Dispatcher.InvokeAsync(() =>
            {
                MessageBox.Show(String.Format("Error Launching the UIP. ErrorCode: {0}", uipErrorNotification.ErrorCode));
            });
        }

        /// <summary>
        /// Must follow window creation; m_UipWindowShellView is null until CreateAndShowUipWindow
        /// has built it.
        /// </summary>
        public async Task SetFocus()
        {
            // switches to the UI thread to actually activate the window
            await m_Dispatcher.InvokeAsync(() =>
            m_UipWindowShellView.Activate()
            );
        }

        /// <summary>
        /// Thin wrapper so the constructor's Task.Run has a method to start.
        /// </summary>
        private Task LaunchWindow()
        {
            return InitializeUIP();
        }

        private async Task ShowUipWindow()
        {
            // CreateAndShowUipWindow is async void, so InvokeAsync completes when it returns at
            // its first incomplete await. That await is InitializeAsync, so the id read below can
            // be taken before the window has been created.
            await m_Dispatcher.InvokeAsync(CreateAndShowUipWindow);

            uipInstanceId = m_UipWindowShellViewModel.GetUipInstanceId();
        }

        /// <summary>
        /// Exceptions cannot reach the caller of an async void method, so all failures are caught
        /// and logged here.
        /// </summary>
        private async void CreateAndShowUipWindow()
        {
            try
            {
                // Resumes on the dispatcher thread because the await captures the dispatcher's
                // synchronization context, so the view below is built on the UI thread.
                await m_UipWindowShellViewModel.InitializeAsync();

                // create new WindowShllView with corresponding WindowShellViewModel
                m_UipWindowShellView = new UipWindowShellView(
                    m_UipWindowShellViewModel,
                    m_UipWindowShellViewModel.IsModal,
                    m_Dispatcher);

                // Refreshes the instance id once the view exists; ShowUipWindow may already have
                // read it earlier.
                uipInstanceId = m_UipWindowShellViewModel.GetUipInstanceId();

                // A modal view model takes the dialog path with ShowAsDialogToOwner; otherwise the
                // window is shown modeless.
                if (m_UipWindowShellViewModel.IsModal)
                {
                    m_UipWindowShellView.ShowAsDialogToOwner();
                }
                else
                {
                    m_UipWindowShellView.Show();
                }
            }
            catch (Exception e)
            {
                var logEntry = new InProcUipHostingLogEntry("An exception occurred while Creating and Showing the UIP Window", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                m_Logger.Log(logEntry);
            }
        }

        private void ReportOpenUipEvent(Task task)
        {
            InProcUipHostingLogEntry logEntry;

            // uipInstanceId is non-null from construction, so this skips the report only when the
            // view model has returned a null id. Notification failures are logged, not rethrown.
            if (uipInstanceId != null)
            {
                try
                {
                    logEntry = new InProcUipHostingLogEntry("Reporting the OpenUipNotificationEvent", TraceEventType.Information);
                    m_Logger.Log(logEntry);

                    var openUipNotificationEvent = new OpenUipNotificationEvent(m_CallContext, SystemId, m_Label);
                    m_NotificationService.ReportNotification(openUipNotificationEvent);
                }
                catch (Exception ex)
                {
                    logEntry = new InProcUipHostingLogEntry("An exception occurred while triggering the OpenUipNotificationEvent", TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Exception", ex);
                    m_Logger.Log(logEntry);
                }
            }
        }
    }
}
