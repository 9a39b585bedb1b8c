/*
 * Builds the view models shown inside sub-windows from launch messages, and records each build's
 * outcome on the message itself. The public CreateSubWindowContentAsync switches on the message's
 * LaunchItemType. Menu and help launches go to a private step that picks a UID-base or UID-node
 * view model, edit displays and write-as-one launches each have their own builder, and any other
 * type raises a not-supported popup through the messenger and yields null. Each builder composes a
 * title with GetLabel, constructs its view model with the factory's logger, error handler and
 * messenger, and finishes with SetMessageResult, which copies the renderer's failure state into
 * IsSuccessful and Exception. Builder failures are shown as error popups and mark the message
 * failed instead of propagating, while CreateCriticalParametersContent logs and rethrows.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.Serialization.Interfaces;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.ContentViewModel;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using System;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;

namespace Velledex.DeviceScreens.Factory
{
    /// <summary>
    /// Registers with the messenger on construction and unregisters on Dispose. The same Messenger
    /// instance it registers with is handed to every view model it builds.
    /// </summary>
    public class SubWindowContentFactory : IMessengerMember, IDisposable
    {
        /// <summary>
        /// Set once by a constructor. The builders pass logger and errorHandler into each view
        /// model, and errorHandler also supplies the failure popups and the exception text used in
        /// SetMessageResult.
        /// </summary>
        private readonly ILogger logger;
        private readonly IDeviceScreenErrorHandler errorHandler;
        private readonly DeviceScreenTraceLevel traceLevel;
        private readonly IActivityManager activityManager;
        private readonly ISubscriptionActivityManager subscriptionActivityManager;
        private readonly IDataSerializationService dataSerializationService;
        private readonly CallContext callContext;
        private readonly INotificationService notificationService;

        /// <summary>
        /// Every reference argument is checked for null before any field is set, while traceLevel
        /// is stored as given.
        /// </summary>
        public SubWindowContentFactory(ILogger logger, IDeviceScreenErrorHandler errorHandler, IDeviceMessenger messenger,
                                           DeviceScreenTraceLevel traceLevel, IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager,
                                           IDataSerializationService dataSerializationService, CallContext callContext, INotificationService notificationService)
        {
            if (logger == null)
                throw new ArgumentNullException("logger");
            if (errorHandler == null)
                throw new ArgumentNullException("errorHandler");
            if (messenger == null)
                throw new ArgumentNullException("messenger");
            if (activityManager == null)
                throw new ArgumentNullException("activityManager");

            if (subscriptionActivityManager == null)
                throw new ArgumentNullException("subscriptionActivityManager");

            if (dataSerializationService == null)
                throw new ArgumentNullException("dataSerializationService");

            if (callContext == null)
                throw new ArgumentNullException("callContext");

            if (notificationService == null)
                throw new ArgumentNullException("notificationService");

            this.logger = logger;
            this.errorHandler = errorHandler;
            this.traceLevel = traceLevel;
            this.activityManager = activityManager;
            this.subscriptionActivityManager = subscriptionActivityManager;
            this.dataSerializationService = dataSerializationService;
            this.callContext = callContext;
            this.notificationService = notificationService;
            // Dispose unregisters through this property, so reassigning Messenger later changes
            // which messenger Dispose unregisters from.
            Messenger = messenger;
            // Registration comes after all checks pass, so a constructor that throws never leaves
            // this instance registered.
            messenger.Register(this);
        }

        /// <summary>
        /// Performs the same checks and registration as the full constructor, but traceLevel keeps
        /// its default value and callContext stays null.
        /// </summary>
        public SubWindowContentFactory(ILogger logger, IDeviceScreenErrorHandler errorHandler, IDeviceMessenger messenger,
                                           IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager,
                                           IDataSerializationService dataSerializationService, INotificationService notificationService)
        {
            if (logger == null)
                throw new ArgumentNullException("logger");
            if (errorHandler == null)
                throw new ArgumentNullException("errorHandler");
            if (messenger == null)
                throw new ArgumentNullException("messenger");
            if (activityManager == null)
                throw new ArgumentNullException("activityManager");

            if (subscriptionActivityManager == null)
                throw new ArgumentNullException("subscriptionActivityManager");

            if (dataSerializationService == null)
                throw new ArgumentNullException("dataSerializationService");

            if (notificationService == null)
                throw new ArgumentNullException("notificationService");

            this.logger = logger;
            this.errorHandler = errorHandler;
            this.activityManager = activityManager;
            this.subscriptionActivityManager = subscriptionActivityManager;
            this.dataSerializationService = dataSerializationService;
            this.notificationService = notificationService;
            Messenger = messenger;
            messenger.Register(this);
        }

        /// <summary>
        /// Handles MenuNew, MenuEdit and HelpScreenUid launches. A UidBase on the message takes
        /// precedence over Uid. When both are null, no view model is built, null is returned, and
        /// the message's IsSuccessful and Exception are left as they were.
        /// </summary>
        private async Task<ISubWindowContent> CreateSubWindowContentAsync(SubWindowMessage subWindowMessage, string windowLabel)
        {
            if (subWindowMessage == null)
                throw new ArgumentNullException("subWindowMessage");

            ISubWindowContent subWindowContent = null;
            IUidScreenContentViewModel subWindowVm;
            string label;
            try
            {
                if (subWindowMessage.UidBase != null)
                {
                    // The full title is composed before the view model is built, so the view model
                    // receives it as its label.
                    label = GetLabel(subWindowMessage.UidBase, windowLabel);
                    subWindowVm = await CreateSubWindowContentViewModelAsync(label, subWindowMessage);
                }
                else if (subWindowMessage.Uid != null)
                {
                    // Uid is cast to IBaseNode so that the attribute-based GetLabel overload reads
                    // its Label attribute. A Uid that is not an IBaseNode throws here and ends in
                    // the catch below.
                    label = GetLabel((IBaseNode)subWindowMessage.Uid, windowLabel);
                    // The argument order selects the overload: (label, message) builds a UID-node
                    // view model, while (message, label) is the edit-display builder.
                    subWindowVm = CreateSubWindowContentViewModel(label, subWindowMessage);
                }
                else
                {
                    subWindowVm = null;
                }

                if (subWindowVm != null)
                {
                    // Only a MenuNew launch opens modally; MenuEdit and HelpScreenUid content
                    // stays non-modal.
                    subWindowVm.IsModal = (subWindowMessage.LaunchItemType == LaunchItemType.MenuNew);
                    // The inner builders already set the result. Unless a builder marked it failed,
                    // setting it again here makes the final renderer state decide the outcome.
                    if (subWindowMessage.IsSuccessful)
                        SetMessageResult(subWindowMessage, subWindowVm);
                    // If an inner builder caught an exception after assigning its view model, that
                    // view model is still returned here, with the message already marked failed.
                    subWindowContent = subWindowVm;
                }
            }
            catch (Exception ex) // Notify for the screen displayed in the sub wndow.
            {
                // The failure is shown as a popup and not propagated. The message keeps the
                // exception, and null is returned.
                errorHandler.HandleError(nameof(SubWindowContentFactory), "UidSubWindowContentBuilder", "Failed Creating Uid subwindow content", ex, ErrorDisposition.ContinueWithoutPropagation, null, ErrorDisplayType.Popup);
                subWindowMessage.IsSuccessful = false;
                subWindowMessage.Exception = ex;
                subWindowContent = null;
            }
            return subWindowContent;
        }

        /// <summary>
        /// Builds the critical-parameters view model synchronously and wraps it in a completed
        /// task. Unlike the other builders, an exception is logged as an error entry and rethrown
        /// instead of becoming a popup. This includes a NullReferenceException from a null
        /// NodeModelHandler.
        /// </summary>
        public Task<ISubWindowContent> CreateCriticalParametersContent(CriticalParametersWindowMessage message, string windowLabel)
        {
            if (message == null)
                throw new ArgumentNullException("message");
            IUidScreenContentViewModel subWindowVm;
            try
            {
                subWindowVm = new CriticalParametersContentViewModel( message.View,
                    message.LayoutFormat, message.NodeModelHandler.RendererBootstrapper, message.ParameterListRenderererBootstrapper,
                    logger, errorHandler, Messenger, message.NodeModelHandler,
                    message.OnlineSaveCancelServices, message.OfflineSaveCancelServices, message.RendererBehavior);
                // Critical-parameters content always opens modally.
                subWindowVm.IsModal = true;
                 
                    // The renderer's failure state is copied onto the message, but the view model
                    // is still returned, so callers have to check message.IsSuccessful as well as
                    // the result.
                    SetMessageResult(message, subWindowVm);
            }
            catch (Exception ex)
            {
                logger.Log(new Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry.CriticalParametersLogEntry($"Exception occured during window content creation: {ex.Message}", TraceEventType.Error));
                throw;
            }
            return Task.FromResult(subWindowVm as ISubWindowContent);
        }

        /// <summary>
        /// Entry point for sub-window requests. A null message throws ArgumentNullException before
        /// the try block, so it is not turned into a popup.
        /// </summary>
        public async Task<ISubWindowContent> CreateSubWindowContentAsync(SubWindowMessage subWindowMessage, ViewDataSource view, string windowLabel)
        {
            if (subWindowMessage == null)
                throw new ArgumentNullException("subWindowMessage");

            ISubWindowContent subWindowContent = null;
            try
            {
                switch (subWindowMessage.LaunchItemType)
                {
                    case LaunchItemType.MenuNew:
                    case LaunchItemType.MenuEdit:
                    case LaunchItemType.HelpScreenUid:
                        // The menu and help types share one builder, which chooses between UidBase
                        // and Uid content.
                        subWindowContent = await CreateSubWindowContentAsync(subWindowMessage, windowLabel);
                        break;

                    case LaunchItemType.EditDisplay:
                        subWindowContent = CreateSubWindowContentViewModel(subWindowMessage, windowLabel);
                        break;

                    case LaunchItemType.WriteAsOne:
                        subWindowContent = CreateWriteAsOneContentViewModel(subWindowMessage, windowLabel);
                        break;

                    default:
                        // An unsupported launch type gets an informational popup on the device
                        // screen host and a null result. The message's IsSuccessful and Exception
                        // are not touched.
                        await Messenger.Send(MessengerName.DeviceScreenHost, MessageType.PopUpMessage,
                            new Velledex.DeviceScreens.Common.Messages.PopUpMessage()
                            {
                                MessageContent = DeviceScreenResource.NotSupported,
                                MessageTitle = DeviceScreenResource.Error,
                                Button = PopUpMessageButton.OK,
                                Severity = PopoUpMessageSeverity.Info,
                                DeviceScreenViewModel = subWindowMessage.DeviceScreenViewModel
                            });
                        break;
                }
            }
            catch (Exception ex) // Notify for the screen displayed in the sub wndow.
            {
                // Unlike the builders' catch blocks, this one does not update the message. The
                // builders already catch their own construction errors, so what reaches here comes
                // mainly from the popup send.
                errorHandler.HandleError(nameof(SubWindowContentFactory), "CreateSubWindowContent", "Failed Creating subwindow content", ex, ErrorDisposition.ContinueWithoutPropagation, null, ErrorDisplayType.Popup);
                subWindowContent = null;
            }
            return subWindowContent;
        }

        /// <summary>
        /// The public setter affects later view models and the Dispose unregistration, not the
        /// registration done in the constructor.
        /// </summary>
        public IDeviceMessenger Messenger
        {
            get;
            set;
        }

        /// <summary>
        /// The name under which this member is addressed through the messenger.
        /// </summary>
        public MessengerName MemberName { get => MessengerName.SubWindowContentFactory; }

        /// <summary>
        /// Incoming messages are ignored; all work happens through the Create methods.
        /// </summary>
        public void Receive(MessageType type, object message)
        {
        }

        /// <summary>
        /// There is no finalizer, so unregistration happens only when Dispose is called.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The null-conditional call covers a Messenger set to null through the public
                // setter. Calling Dispose again only repeats the unregister call.
                Messenger?.Unregister(this);
            }
        }

        /// <summary>
        /// Builds an edit-display view model. The node comes from UidEditDisplay, or else from
        /// UidBase when that implements IUidEditDisplay. If neither yields a node, the
        /// ArgumentException below is caught here, shown as a popup, and null is returned with the
        /// message marked failed.
        /// </summary>
        private IUidScreenContentViewModel CreateSubWindowContentViewModel(SubWindowMessage subWindowMessage, string windowLabel)
        {
            if (subWindowMessage == null)
                throw new ArgumentNullException("subWindowMessage");

            IUidScreenContentViewModel subWindowVm = null;
            try
            {
                var editableParameter = subWindowMessage.UidEditDisplay ?? subWindowMessage.UidBase as IUidEditDisplay;
                if (editableParameter == null)
                    throw new ArgumentException("UID Edit Node cannot be null!");

                var label = GetLabel((IUidBase)editableParameter, windowLabel);
                var editDisplayVm = new EditDisplayScreenContentViewModel(editableParameter, subWindowMessage.LayoutFormat, subWindowMessage.RendererBehavior,
                    subWindowMessage.IsEditDisplayReadOnly, subWindowMessage.RendererBootstrapper, logger, errorHandler, Messenger,
                    subWindowMessage.OnlineSaveCancelServices, subWindowMessage.OfflineSaveCancelServices, subWindowMessage.NodeModelHandler, true, label);
                // Edit displays always open modally.
                editDisplayVm.IsModal = true;
                subWindowVm = editDisplayVm;

                // The host services must implement IBulkEditHostNotificationCallback. If they do
                // not, the cast throws, and the catch marks the message failed while the already
                // built view model is still returned.
                if (subWindowMessage.MarkedForTransferParameterHostCallback != null)
                    ((IBulkEditHostNotificationCallback)subWindowVm.DeviceScreenUidHostServices).UpdateBulkEditParameterHostCallBack(subWindowMessage.MarkedForTransferParameterHostCallback);
                // Runs last, so the message reflects the renderer state after the callback has
                // been wired.
                SetMessageResult(subWindowMessage, subWindowVm);
            }
            catch (Exception ex) // Notify for the screen displayed in the sub window.
            {
                errorHandler.HandleError(this.GetType().Name, "UidSubWindowContentBuilder", "Failed Creating Uid subwindow content", ex, ErrorDisposition.ContinueWithoutPropagation, null, ErrorDisplayType.Popup);
                subWindowMessage.IsSuccessful = false;
                subWindowMessage.Exception = ex;
            }

            return subWindowVm;
        }

        /// <summary>
        /// Builds a UID-node view model. The string it receives is the title the caller already
        /// composed, and IsModal is left for the caller to set.
        /// </summary>
        private IUidScreenContentViewModel CreateSubWindowContentViewModel(string windowLabel, SubWindowMessage subWindowMessage)
        {
            if (subWindowMessage == null)
                throw new ArgumentNullException("subWindowMessage");

            IUidScreenContentViewModel subWindowVm = null;

            try
            {
                subWindowVm = new UidNodeScreenContentViewModel(subWindowMessage.Uid, subWindowMessage.LayoutFormat, subWindowMessage.RendererBootstrapper, 
                    logger, errorHandler, Messenger, subWindowMessage.OnlineSaveCancelServices, subWindowMessage.OfflineSaveCancelServices, 
                    subWindowMessage.NodeModelHandler, subWindowMessage.RendererBehavior, isSubWindow: true, windowLabel);

                if (subWindowMessage.MarkedForTransferParameterHostCallback != null)
                    ((IBulkEditHostNotificationCallback)subWindowVm.DeviceScreenUidHostServices).UpdateBulkEditParameterHostCallBack(subWindowMessage.MarkedForTransferParameterHostCallback);

                SetMessageResult(subWindowMessage, subWindowVm);
            }
            catch (Exception ex) // Notify for the screen displayed in the sub window.
            {
                errorHandler.HandleError(this.GetType().Name, "UidSubWindowContentBuilder", "Failed Creating Uid subwindow content", ex, ErrorDisposition.ContinueWithoutPropagation, null, ErrorDisplayType.Popup);
                subWindowMessage.IsSuccessful = false;
                subWindowMessage.Exception = ex;
            }

            return subWindowVm;
        }

        /// <summary>
        /// Although it returns a Task, the work is synchronous and the result is wrapped with
        /// Task.FromResult. There is no null check because the calling method in this class has
        /// already validated the message.
        /// </summary>
        private Task<IUidScreenContentViewModel> CreateSubWindowContentViewModelAsync(string windowLabel, SubWindowMessage subWindowMessage)
        {
            IUidScreenContentViewModel subWindowVm = null;

            try
            {
                subWindowVm = new UidBaseScreenContentViewModel(subWindowMessage.UidBase, subWindowMessage.LayoutFormat, subWindowMessage.RendererBootstrapper, 
                    logger, errorHandler, Messenger, subWindowMessage.OnlineSaveCancelServices, subWindowMessage.OfflineSaveCancelServices,
                    subWindowMessage.NodeModelHandler, subWindowMessage.RendererBehavior, isSubWindow: true, windowLabel);
                if (subWindowMessage.MarkedForTransferParameterHostCallback != null)
                    ((IBulkEditHostNotificationCallback)subWindowVm.DeviceScreenUidHostServices).UpdateBulkEditParameterHostCallBack(subWindowMessage.MarkedForTransferParameterHostCallback);
                SetMessageResult(subWindowMessage, subWindowVm);
            }
            catch (Exception ex) // Notify for the screen displayed in the sub window.
            {
                errorHandler.HandleError(this.GetType().Name, "UidSubWindowContentBuilder", "Failed Creating Uid subwindow content", ex, ErrorDisposition.ContinueWithoutPropagation, null, ErrorDisplayType.Popup);
                subWindowMessage.IsSuccessful = false;
                subWindowMessage.Exception = ex;
            }

            return Task.FromResult(subWindowVm);
        }

        /// <summary>
        /// Builds the write-as-one view model from ParameterBase, the change-notification callback
        /// and AsyncResult on the message. It relies on the caller having checked the message for
        /// null.
        /// </summary>
        private IUidScreenContentViewModel CreateWriteAsOneContentViewModel(SubWindowMessage subWindowMessage, string windowLabel)
        {
            IUidScreenContentViewModel subWindowVm = null;

            try
            {
                string label;
                // A WriteAsOne launch always gets the RelatedParameters resource text as its
                // title, and windowLabel is not used. Any other type composes the title from
                // UidBase.
                if (subWindowMessage.LaunchItemType == LaunchItemType.WriteAsOne)
                {
                    label = DeviceScreenResource.RelatedParameters;
                }
                else
                {
                    label = GetLabel(subWindowMessage.UidBase, windowLabel);
                }

                subWindowVm = new WriteAsOneScreenContentViewModel(subWindowMessage.ParameterBase,
                    subWindowMessage.LayoutFormat, subWindowMessage.RendererBehavior, subWindowMessage.ParameterChangeNotificationCallback,
                    subWindowMessage.AsyncResult,
                    subWindowMessage.RendererBootstrapper, logger, errorHandler, Messenger, isSubwindow: true, label);
                // Write-as-one content always opens modally.
                subWindowVm.IsModal = true;

                if (subWindowMessage.MarkedForTransferParameterHostCallback != null)
                    ((IBulkEditHostNotificationCallback)subWindowVm.DeviceScreenUidHostServices).UpdateBulkEditParameterHostCallBack(subWindowMessage.MarkedForTransferParameterHostCallback);
                SetMessageResult(subWindowMessage, subWindowVm);
            }
            catch (Exception ex) // Notify for the screen displayed in the sub window.
            {
                errorHandler.HandleError(this.GetType().Name, "UidSubWindowContentBuilder", "Failed Creating Uid subwindow content", ex, ErrorDisposition.ContinueWithoutPropagation, null, ErrorDisplayType.Popup);
                subWindowMessage.IsSuccessful = false;
                subWindowMessage.Exception = ex;
            }
            return subWindowVm;
        }

        /// <summary>
        /// Derives the message outcome from the renderer. When IsRendererFailed is true,
        /// IsSuccessful becomes false and Exception becomes a new Exception with
        /// errorHandler.ExceptionMessageReThrow as its message; otherwise IsSuccessful is true and
        /// Exception is cleared. Each call overwrites what an earlier step stored, which is why the
        /// menu path calls it again only while the message is still successful.
        /// </summary>
        private void SetMessageResult(CommonWindowMessage subWindowMessage, IUidScreenContentViewModel contentVm)
        {
            if (subWindowMessage == null)
                throw new ArgumentNullException("subWindowMessage");
            if (contentVm == null)
                throw new ArgumentNullException("contentVm");

            subWindowMessage.IsSuccessful = !contentVm.IsRendererFailed;
            subWindowMessage.Exception = contentVm.IsRendererFailed ? new Exception(errorHandler.ExceptionMessageReThrow) : null;
        }

        /// <summary>
        /// Composes the title from windowLabel and the node's own label. Layout and edit-display
        /// content supply the label through GetContent().Data.GetLabel().Data, and IBaseNode nodes
        /// go to the attribute-based overload. The first matching case wins, so a node that matches
        /// several cases takes the earliest one.
        /// </summary>
        private string GetLabel(IUidBase node, string windowLabel)
        {
            var label = string.Empty;
            var result = new StringBuilder();

            result.Append(windowLabel);

            switch (node)
            {
                case IUidLayout<IUidLayoutContent> layout:
                    var content = layout.GetContent().Data;
                    // A null content or a null label leaves label null, and the check below treats
                    // that like an empty label.
                    label = content?.GetLabel().Data;
                    break;

                case IUidLayout<IUidEditDisplayContent> editDisplay:
                    var editSection = editDisplay.GetContent().Data;
                    label = editSection?.GetLabel().Data;
                    break;

                case IBaseNode baseNode:
                    // Returns at once, because the other overload builds the whole string itself;
                    // the StringBuilder started above is discarded.
                    return GetLabel(baseNode, windowLabel);
            }
            // For example, windowLabel "Device" with label "Flow" gives "Device - Flow", and an
            // empty or null label gives "Device". A null windowLabel appends nothing, which would
            // give " - Flow".
            if (label != null && label != string.Empty)
            {
                result.Append(" - ");
                result.Append(label);
            }

            return result.ToString();
        }

        /// <summary>
        /// Reads the node's "Label" attribute and builds the same "window - label" form. If the
        /// attribute read reports failure, only windowLabel is returned.
        /// </summary>
        private string GetLabel(IBaseNode node, string windowLabel)
        {
            var label = string.Empty;
            var result = new StringBuilder();
            result.Append(windowLabel);
            var labelAttr = node.GetAttribute("Label");

            if (labelAttr.Status.IsSuccessful)
            {
                // The cast keeps a null value as null, which then counts as empty. A non-string
                // value throws InvalidCastException, which the calling builder's catch turns into
                // a popup.
                var labelText = (string)labelAttr.Data.Value;
                label = labelText ?? string.Empty;
            }

            if (label != string.Empty)
            {
                result.Append(" - ");
                result.Append(label);
            }

            return result.ToString();
        }
    }
}
