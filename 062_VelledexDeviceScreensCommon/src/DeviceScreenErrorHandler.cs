using System;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common
{
    /// <summary>
    /// Handles the device screen errors.
    /// </summary>
    public class DeviceScreenErrorHandler : IDeviceScreenErrorHandler, IMessengerMember, IDisposable
    {
        #region Private Fields

        /// <summary>
        /// The Logger 
        /// </summary>
        private ILogger m_Logger;

        /// <summary>
        /// The device tag 
        /// </summary>
        private string m_DeviceTag;

        /// <summary>
        /// The exception message re throw
        /// </summary>
        private string m_ExceptionMessageReThrow;

        /// <summary>
        /// The device messenger
        /// </summary>
        private IDeviceMessenger m_DeviceMessenger;

        /// <summary>
        /// Synchronize Object
        /// </summary>
        private readonly object m_SyncExceptionMessageReThrow = new object();
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceScreenErrorHandler" /> class.
        /// </summary>
        /// <param name="logger">The <see cref="ILogger" /> instance</param>
        /// <param name="messenger">The <see cref="IDeviceMessenger" /> instance </param>
        /// <exception cref="ArgumentNullException">Thrown when the Logger or Messenger is null</exception>
        public DeviceScreenErrorHandler(ILogger logger, IDeviceMessenger messenger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (messenger == null)
            {
                throw new ArgumentNullException("messenger");
            }

            // Registration happens before the logger is stored, so the messenger holds a reference
            // to this instance from construction on; Dispose unregisters it. The Messenger
            // property is not set here, so HandleError can only send to the host once a caller has
            // assigned it.
            messenger.Register(this);
            // Starts empty rather than null so HandleSaveError treats the first detail as the
            // first entry and adds no leading newline.
            this.SaveErrorDetails = string.Empty;
            this.m_Logger = logger;
        }

        /// <summary>
        /// Gets the MessengerName.
        /// </summary>
        /// <value>The MessengerName as DeviceScreenErrorHandler.</value>
        public MessengerName MemberName
        {
            get
            {
                return MessengerName.DeviceScreenErrorHandler;
            }
        }

        /// <summary>
        /// Gets or sets the Messenger value.
        /// </summary>
        /// <value>The Messenger value.</value>
        public IDeviceMessenger Messenger
        {
            get
            {
                return this.m_DeviceMessenger;
            }

            set
            {
                this.m_DeviceMessenger = value;
            }
        }

        /// <summary>
        /// Gets or sets the Device tag.
        /// </summary>
        /// <value>The Device tag value.</value>
        public string DeviceTag
        {
            get
            {
                return this.m_DeviceTag;
            }

            set
            {
                this.m_DeviceTag = value;
            }
        }

        /// <summary>
        /// Gets the Exception message value for reThrow.
        /// </summary>
        /// <value>The Exception message value for reThrow.</value>
        public string ExceptionMessageReThrow
        {
            get
            {
                string exceptionMessage;
                // The same lock guards the write in LogError, so a reader never sees the field
                // while another thread is replacing it. The value is the text of the most recent
                // logged error, not of any particular one.
                lock (this.m_SyncExceptionMessageReThrow)
                {
                    exceptionMessage = this.m_ExceptionMessageReThrow;
                }

                return exceptionMessage;
            }
        }

        /// <summary>
        /// Gets the details of the errors encountered during application close or SaveUSDToFile.
        /// </summary>
        /// <value>The save error details; empty when there is no error.</value>
        public string SaveErrorDetails { get; private set; }

        #region Public Methods

        /// <summary>
        /// Handle the Save Error details.
        /// </summary>
        /// <param name="saveErrorDetail">The string value which indicates the message details.</param>
        public void HandleSaveError(string saveErrorDetail)
        {
            // The first detail is stored as given; later details are joined with a single newline.
            // For example, "A" followed by "B" gives "A\nB". A null first detail leaves the value
            // null, so the next call also takes this branch.
            if (string.IsNullOrEmpty(this.SaveErrorDetails))
            {
                this.SaveErrorDetails = saveErrorDetail;
                return;
            }

            this.SaveErrorDetails = string.Format("{0}\n{1}", this.SaveErrorDetails, saveErrorDetail);
        }

        /// <summary>
        /// Clear all save error.
        /// </summary>
        public void ClearSaveError()
        {
            this.SaveErrorDetails = string.Empty;
        }

        /// <summary>
        /// Handle the exception.
        /// </summary>
        /// <param name="deviceScreenError">The <see cref="IDeviceScreenError" /> instance.</param>
        public void HandleError(IDeviceScreenError deviceScreenError)
        {
            // A null error is ignored rather than reported.
            if (deviceScreenError == null)
            {
                return;
            }

            // Dispositions with no case here are dropped without sending anything.
            switch (deviceScreenError.Disposition)
            {
                case ErrorDisposition.ReThrow:
                    // Only a view model that is currently launched as a sub-window handles the
                    // error itself; any other parent, including null, falls through to the host.
                    if (deviceScreenError.ParentViewModel is ISubWindowContent
                        && (deviceScreenError.ParentViewModel as ISubWindowContent).IsLaunchedAsSubWindow)
                    {
                        (deviceScreenError.ParentViewModel as ISubWindowContent).HandleSubWindowError(
                            deviceScreenError);
                    }
                    else if (this.Messenger != null)
                    {
                        // This is the only host send guarded by a null check on Messenger. The
                        // other branches send directly and throw if Messenger has not been
                        // assigned.
                        this.Messenger.Send(MessengerName.DeviceScreenHost, MessageType.HandleError, deviceScreenError);
                    }

                    break;
                case ErrorDisposition.Clear:
                    // This follows the same sub-window rule as ReThrow, but the host branch has no
                    // null check on Messenger.
                    if (deviceScreenError.ParentViewModel is ISubWindowContent
                        && (deviceScreenError.ParentViewModel as ISubWindowContent).IsLaunchedAsSubWindow)
                    {
                        (deviceScreenError.ParentViewModel as ISubWindowContent)
                            .HandleSubWindowClearError(deviceScreenError);
                    }
                    else
                    {
                        this.Messenger.Send(MessengerName.DeviceScreenHost, MessageType.ClearError, deviceScreenError);
                    }

                    break;
                case ErrorDisposition.Terminate:
                    // The error is sent before the close request, so the host receives it while
                    // the main window still exists. Sub-window parents are bypassed here.
                    this.Messenger.Send(MessengerName.DeviceScreenHost, MessageType.HandleError, deviceScreenError);
                    this.Messenger.Send(MessengerName.DeviceScreenHost, MessageType.CloseMainWindow);
                    break;
                case ErrorDisposition.ReloadScreen:
                    // This reports the error to the host in the same way as ReThrow and does
                    // nothing else here.
                    this.Messenger.Send(MessengerName.DeviceScreenHost, MessageType.HandleError, deviceScreenError);
                    break;
            }
        }

        /// <summary>
        /// Handle the error with the error description value.
        /// </summary>
        /// <param name="className">The name of the class which encounters the error.</param>
        /// <param name="methodName">The name of the method where the error is encountered.</param>
        /// <param name="errorDescription">The description of the error or the Exception message.</param>
        /// <param name="disposition">Describes how the caller should handle an error/exception.</param>
        /// <param name="deviceScreenContent">parent viewModel window for device screen error.</param>
        /// <param name="errorDisplayType">Error Message display type.By default it is Popup.</param>
        public void HandleError(
            string className,
            string methodName,
            string errorDescription,
            ErrorDisposition disposition = ErrorDisposition.Critical,
            IContent deviceScreenContent = null,
            ErrorDisplayType errorDisplayType = ErrorDisplayType.Popup)
        {
            // An exception with an empty message stands in when there is none, so LogError can
            // read Message without a null check and logs an empty exception text.
            Exception exception = new Exception(string.Empty);
            this.HandleError(className, methodName, errorDescription, exception, disposition, deviceScreenContent, errorDisplayType);
        }

        /// <summary>
        /// Handle the error with the exception.
        /// </summary>
        /// <param name="className">The name of the class which encounters the error.</param>
        /// <param name="methodName">The name of the method where the error is encountered.</param>
        /// <param name="errorDescription">The description of the error or the Exception message.</param>
        /// <param name="exception">The exception value.</param>
        /// <param name="disposition">Describes how the caller should handle an error/exception.</param>
        /// <param name="deviceScreenContent">parent viewModel window for device screen error.</param>
        /// <param name="errorDisplayType">Error Message display type.By default it is Popup.</param>
        public void HandleError(
            string className,
            string methodName,
            string errorDescription,
            Exception exception,
            ErrorDisposition disposition = ErrorDisposition.Critical,
            IContent deviceScreenContent = null,
            ErrorDisplayType errorDisplayType = ErrorDisplayType.Popup)
        {
            // Logging happens before routing, so the error is written even if routing throws or
            // the disposition is dropped. It also updates ExceptionMessageReThrow before any
            // receiver runs.
            string logMessage = this.LogError(className, methodName, errorDescription, exception);

            // Prepare the DeviceScreenError message
            var deviceScreenError = new DeviceScreenError(
                this.DeviceTag,
                className,
                methodName,
                errorDescription,
                logMessage,
                exception,
                disposition,
                deviceScreenContent,
                errorDisplayType);
            this.HandleError(deviceScreenError);
        }

        /// <summary>
        /// Creates the error details.
        /// </summary>
        /// <param name="className">Name of the class.</param>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="errorDescription">The error description.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="disposition">The disposition.</param>
        /// <param name="deviceScreenContent">parent viewModel window for device screen error.</param>
        /// <param name="errorDisplayType">Error Message display type.By default it is Popup.</param>
        /// <returns></returns>
        public IDeviceScreenError CreateErrorDetails(
            string className,
            string methodName,
            string errorDescription,
            Exception exception,
            ErrorDisposition disposition,
            IContent deviceScreenContent = null,
            ErrorDisplayType errorDisplayType = ErrorDisplayType.Popup)
        {
            // This builds the error without routing it, but it still logs and overwrites
            // ExceptionMessageReThrow. Calling it and then passing the result to
            // HandleError(IDeviceScreenError) logs once, not twice.
            string logMessage = this.LogError(className, methodName, errorDescription, exception);
            return new DeviceScreenError(
                this.DeviceTag, 
                className, 
                methodName, 
                errorDescription, 
                logMessage, 
                exception, 
                disposition, 
                deviceScreenContent,
                errorDisplayType);
        }

        /// <summary>
        /// Creates the error details.
        /// </summary>
        /// <param name="className">Name of the class.</param>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="errorDescription">The error description.</param>       
        /// <param name="disposition">The disposition.</param>
        /// <param name="deviceScreenContent">parent viewModel window for device screen error.</param>
        /// <param name="errorDisplayType">Error Message display type.By default it is Popup.</param>
        /// <returns></returns>
        public IDeviceScreenError CreateErrorDetails(
            string className,
            string methodName,
            string errorDescription,
            ErrorDisposition disposition,
            IContent deviceScreenContent = null,
            ErrorDisplayType errorDisplayType = ErrorDisplayType.Popup)
        {
            // This uses the same empty placeholder exception as the matching HandleError overload.
            Exception exception = new Exception(string.Empty);
            string logMessage = this.LogError(className, methodName, errorDescription, exception);
            return new DeviceScreenError(
                this.DeviceTag, 
                className,
                methodName, 
                errorDescription, 
                logMessage, 
                exception,
                disposition, 
                deviceScreenContent, 
                errorDisplayType);
        }

       /// <summary>
        /// Receive notification for the specified message type.
        /// </summary>
        /// <param name="type">The message type.</param>
        /// <param name="message">The notification message.</param>
        public void Receive(MessageType type, object message)
        {
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Logs the error.
        /// </summary>
        /// <param name="className">Name of the class in which the error occurred.</param>
        /// <param name="methodName">Name of the method in which the error occurred.</param>
        /// <param name="errorDescription">Error Description of the error.</param>
        /// <param name="exception">The exception.</param>
        /// <returns>A string containing the log message</returns>
        private string LogError(string className, string methodName, string errorDescription, Exception exception)
        {
            // Each line is a localized label followed by its value. The result is four lines: tag,
            // class, method and exception message, which is what goes into the error record's log
            // message. A null exception throws at the Message access below.
            string deviceTag = string.Format("{0} {1}", DeviceScreenResource.DeviceTag, this.DeviceTag);
            string targetClass = string.Format("{0} {1}", DeviceScreenResource.ClassName, className);
            string targetmethod = string.Format("{0} {1}", DeviceScreenResource.MethodName, methodName);
            string exceptionMsg = string.Format("{0} {1}", DeviceScreenResource.ExceptionMessage, exception.Message);
            string messageDetail = string.Format(
                "{0}\n{1}\n{2}\n{3}",
                deviceTag,
                targetClass,
                targetmethod,
                exceptionMsg);

            lock (this.m_SyncExceptionMessageReThrow)
            {
                // The stored text adds the description and a blank line ahead of the four detail
                // lines; only this longer form is logged.
                this.m_ExceptionMessageReThrow = string.Format("{0}\n\n{1}", errorDescription, messageDetail);
            }

            // The logger can be null after Dispose, and logging is then skipped without error. The
            // message is read again from the field outside the lock, so a concurrent call may
            // replace it first.
            if (this.m_Logger != null)
            {
                this.m_Logger.Log(new LogEntry(this.m_ExceptionMessageReThrow, TraceEventType.Error));
            }

            // The returned text leaves out the error description, which the error record carries
            // separately.
            return messageDetail;
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Dispose the instance of DeviceScreenErrorHandler.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Dispose the instance of DeviceScreenErrorHandler.
        /// </summary>
        /// <param name="isDisposing">true to directly call from execution else false.</param>
        private void Dispose(bool isDisposing)
        {
            // The only caller passes true, so cleanup always runs when Dispose is called.
            if (!isDisposing)
            {
                return;
            }

            // Dispose managed resources.
            if (this.Messenger != null)
            {
                // Unregistering uses the Messenger property, not the messenger passed to the
                // constructor. If the property was never assigned, the constructor's registration
                // stays in place.
                this.Messenger.Unregister(this);
            }

            // Only the logger reference is dropped; the messenger and device tag are kept. Later
            // HandleError calls still route errors but write nothing to the log.
            this.m_Logger = null;
        }
        #endregion
    }
}
