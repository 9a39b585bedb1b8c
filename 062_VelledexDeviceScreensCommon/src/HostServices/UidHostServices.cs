/*
 * Turns launch requests from a device screen renderer into messages for the device screen host.
 * The window kinds are edit displays, generic UID windows, UIP plug-in windows and write-as-one
 * windows. Each request builds a message that carries the renderer bootstrapper, parent content,
 * node model handler and the instance's save/cancel services, then sends it through Messenger
 * under DeviceScreenHost. Which save/cancel services go into a message depends on the constructor
 * used: one shared service in the online slot, or separate online and offline services. Failures
 * go to ErrorHandler. Invoke and HandleInvokeCallBack then rethrow, while the write-as-one launch
 * completes the caller's async result instead.
 */
using System;
using System.ComponentModel;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.HostServices;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using IContent = Velledex.DeviceScreens.Interfaces.IContent;


namespace Velledex.DeviceScreens.Common.HostServices
{
    /// <summary>
    /// Extends HostServices, which supplies the Messenger, ErrorHandler, RendererBootstrapper,
    /// RendererBehavior, ParentContent, QueueWork and IsMarkedForTransferParameterHostCallback
    /// members used below.
    /// </summary>
    public class UidHostServices : HostServices
    {
        /// <summary>
        /// Set and null-checked by both constructors. It is copied into every launch message and
        /// read by InvokeUip to choose the UIP context.
        /// </summary>
        private readonly INodeModelHandler nodeModelHandler;

        /// <summary>
        /// This is for processing two toolbars from the common data configurator just like in DTM.
        /// In the configurator there is an online toolbar and an offline toolbar.
        /// </summary>
        private readonly ISaveCancelServices onlineSaveCancelServices;

        /// <summary>
        /// Set only by the configurator constructor and left null by the DTM constructor. Its
        /// nullness, together with the online field, tells the launch methods which message shape
        /// to build.
        /// </summary>
        private readonly ISaveCancelServices offlineSaveCancelServices;

        /// <summary>
        /// Set only by the DTM constructor and left null by the configurator one. When used, it
        /// goes into the message's online slot and the offline slot stays null.
        /// </summary>
        private readonly ISaveCancelServices saveCancelServices;

        /// <summary>
        /// Initializes a new instance of the UidHostServices class.
        /// This constructor creates an instance of the UidHostServices class
        /// that saves offline and online records seperately.
        /// Used by the Common Data Configurator
        /// </summary>
        public UidHostServices(ILogger logger, IDeviceScreenErrorHandler errorHandler, IDeviceMessenger messenger,
            IRendererBootstrapper rendererBootstrapper, IRendererBehavior rendererBehavior,
            ISaveCancelServices onlinesaveCancelServices, ISaveCancelServices offlinesaveCancelServices,
            INodeModelHandler nodeModelHandler, IContent parentContent, IHostServicesCallback callback)
            : base(logger, errorHandler, messenger, rendererBootstrapper, rendererBehavior, parentContent, callback)
        {
            // Both services are required here, so an instance built this way always has non-null
            // online and offline fields and always takes the two-service branch in the launch
            // methods.
            if (onlinesaveCancelServices is null)
            {
                throw new ArgumentNullException("onlinesaveCancelServices");
            }

            if (offlinesaveCancelServices is null)
            {
                throw new ArgumentNullException("onlinesaveCancelServices");
            }

            if (nodeModelHandler is null)
            {
                throw new ArgumentNullException("nodeModelHandler");
            }

            // saveCancelServices is not assigned here and stays null, which keeps the launch
            // methods out of their single-service branch.
            onlineSaveCancelServices = onlinesaveCancelServices;
            offlineSaveCancelServices = offlinesaveCancelServices;
            this.nodeModelHandler = nodeModelHandler;
        }

        /// <summary>
        /// Initializes a new instance of the UidHostServices class.
        /// Used by DTM</summary>
        public UidHostServices(ILogger logger, IDeviceScreenErrorHandler errorHandler, IDeviceMessenger messenger,
            IRendererBootstrapper rendererBootstrapper, IRendererBehavior rendererBehavior,
            ISaveCancelServices saveCancelServices, INodeModelHandler nodeModelHandler, IContent parentContent,
            IHostServicesCallback callback)
            : base(logger, errorHandler, messenger, rendererBootstrapper, rendererBehavior, parentContent, callback)
        {
            if (saveCancelServices is null)
            {
                throw new ArgumentNullException("saveCancelServices");
            }

            if (nodeModelHandler is null)
            {
                throw new ArgumentNullException("nodeModelHandler");
            }

            // The online and offline fields stay null in this constructor, so the launch methods
            // take their first branch and pass this service as the online one.
            this.saveCancelServices = saveCancelServices;
            this.nodeModelHandler = nodeModelHandler;
        }

        /// <summary>
        /// This will launch a new window from an UidEditDisplay.
        /// </summary>
        /// <param name="uidEditDisplay">the UID edit display to launch</param>
        /// <param name="isReadOnly">flag indicating the Uid is read only</param>
        public override void Invoke(IUidEditDisplay uidEditDisplay, bool isReadOnly)
        {
            SubWindowMessage launchDisplayMessage;

            try
            {
                // The check sits inside the try, so a null display is reported as a critical popup
                // through ErrorHandler and then rethrown as a generic exception, like any other
                // failure here.
                if (uidEditDisplay is null)
                {
                    throw new ArgumentNullException("uidEditDisplay");
                }

                launchDisplayMessage = null;

                // Each constructor produces exactly one of the two field shapes tested here. DTM
                // instances get the single service in the online slot and configurator instances
                // get both. For an object built by either constructor, one of the two branches
                // always runs.
                if (onlineSaveCancelServices is null && offlineSaveCancelServices is null && saveCancelServices != null)
                {
                    launchDisplayMessage = new SubWindowMessage
                    {
                        LaunchItemType = LaunchItemType.EditDisplay,
                        LayoutFormat = LayoutFormat.Default,
                        UidEditDisplay = uidEditDisplay,
                        RendererBootstrapper = RendererBootstrapper,
                        IsEditDisplayReadOnly = isReadOnly,
                        DeviceScreenViewModel = ParentContent,
                        OnlineSaveCancelServices = saveCancelServices,
                        OfflineSaveCancelServices = null,
                        MarkedForTransferParameterHostCallback = IsMarkedForTransferParameterHostCallback,
                        NodeModelHandler = nodeModelHandler,
                        RendererBehavior = RendererBehavior
                    };
                }
                else if (onlineSaveCancelServices != null || offlineSaveCancelServices != null)
                {
                    launchDisplayMessage = new SubWindowMessage
                    {
                        LaunchItemType = LaunchItemType.EditDisplay,
                        LayoutFormat = LayoutFormat.Default,
                        UidEditDisplay = uidEditDisplay,
                        RendererBootstrapper = RendererBootstrapper,
                        IsEditDisplayReadOnly = isReadOnly,
                        DeviceScreenViewModel = ParentContent,
                        OnlineSaveCancelServices = onlineSaveCancelServices,
                        OfflineSaveCancelServices = offlineSaveCancelServices,
                        MarkedForTransferParameterHostCallback = IsMarkedForTransferParameterHostCallback,
                        NodeModelHandler = nodeModelHandler,
                        RendererBehavior = RendererBehavior
                    };
                }

                // Sent directly on the calling thread, unlike HandleInvokeCallBack, which hands
                // its send to QueueWork.
                Messenger.Send(MessengerName.DeviceScreenHost, MessageType.LaunchWindow, launchDisplayMessage);
            }
            catch (Exception exception)
            {
                // The original exception goes only to the handler. The rethrown exception carries
                // just ErrorHandler.ExceptionMessageReThrow and has no inner exception.
                ErrorHandler.HandleError(GetType().Name, "Invoke", LanguageResource.DeviceScreenResource.ErrorOnInvoke,
                    exception, ErrorDisposition.Critical, null, ErrorDisplayType.Popup);
                throw new Exception(ErrorHandler.ExceptionMessageReThrow);
            }
        }

        /// <summary>
        /// Launches UIP in DeviceScreen
        /// </summary>
        /// <param name="uipId">unique identifier of the uip</param>
        /// <param name="uipLabel">unique label of the Uip</param>
        public override void InvokeUip(Guid uipId, string uipLabel)
        {
            // An empty GUID is reported as a critical popup and the method returns without sending
            // anything. No exception reaches the caller, unlike with Invoke.
            if (Guid.Empty == uipId)
            {
                ErrorHandler.HandleError(GetType().Name, "InvokeUip", "UipId is null or empty", ErrorDisposition.Critical,
                    null, ErrorDisplayType.Popup);
                return;
            }

            // The plug-in context is chosen from the device view type. An offline view gives
            // Offline, and any other view, including none, gives Online.
            LaunchUipMessage launchUipDisplayMessage = new LaunchUipMessage(uipId, uipLabel, ParentContent,
                nodeModelHandler.DeviceView is Velledex.CCS.Common.Data.View.IDeviceOfflineView
                    ? Velledex.CCS.UipHosting.Interfaces.UipContext.Offline
                    : Velledex.CCS.UipHosting.Interfaces.UipContext.Online);

            // Sent directly on the calling thread. The label is passed through unchecked, so only
            // the GUID is validated.
            Messenger.Send(MessengerName.DeviceScreenHost, MessageType.LaunchUipWindow, launchUipDisplayMessage);
        }

        /// <summary>
        /// Handles the callback that is invoked when user interface elements are invoked
        /// on a user interface display
        /// </summary>
        /// <param name="uid">A Universal Identifier. Can be <see langword="null"/> </param>
        /// <param name="uidBase">The base class for Universally Identifiable (UID) objects. Can be <see langword="null"/> </param>
        /// <param name="parameterChangeNotificationCallback">The callback for changes in parameter management
        /// in the display.
        /// This parameter can be <see langword="null"/> </param>
        protected override void HandleInvokeCallBack(IUid uid, IUidBase uidBase,
            IParameterValueChangeNotificationCallback parameterChangeNotificationCallback = null)
        {
            // These stay unassigned until the try. Each one is set on every path that reaches the
            // message construction.
            LaunchItemType launchWindowType;
            LayoutFormat layoutFormat;
            SubWindowMessage launchDisplayMessage;

            // This check runs before the try, so the ArgumentException reaches the caller as-is
            // without passing through ErrorHandler or being replaced by the generic rethrow.
            if (uid is null && uidBase is null)
            {
                throw new ArgumentException("uid and uidBase cannot be both null!");
            }

            try
            {
                // This stays Other when neither argument implements any of the checked
                // interfaces. The message is still sent with that type.
                launchWindowType = LaunchItemType.Other;
                layoutFormat = LayoutFormat.Default;

                // The type tests are independent ifs, not else-ifs, so the last test that matches
                // decides the type. For example, a uid that is both IUidDialog and IUidAction ends
                // as Action. IUidWindow and IUidMenu both map to Window.
                if (uid != null)
                {
                    if (uid is IUidDialog)
                    {
                        launchWindowType = LaunchItemType.Dialog;
                    }

                    if (uid is IUidEditDisplay)
                    {
                        launchWindowType = LaunchItemType.EditDisplay;
                    }

                    if (uid is IUidWindow)
                    {
                        launchWindowType = LaunchItemType.Window;
                    }

                    if (uid is IUidMenu)
                    {
                        launchWindowType = LaunchItemType.Window;
                    }

                    if (uid is IUidAction)
                    {
                        launchWindowType = LaunchItemType.Action;
                    }
                }

                // The uidBase tests run after the uid tests and overwrite their result on any
                // match. For example, a uid that is an IUidEditDisplay with a uidBase that is an
                // IUidParameter launches as Dialog. If uidBase matches nothing, the type from uid
                // is kept.
                if (uidBase != null)
                {
                    if (uidBase is IUidDialog)
                    {
                        launchWindowType = LaunchItemType.Dialog;
                    }

                    if (uidBase is IUidEditDisplay)
                    {
                        launchWindowType = LaunchItemType.EditDisplay;
                    }

                    if (uidBase is IUidWindow)
                    {
                        launchWindowType = LaunchItemType.Window;
                    }

                    if (uidBase is IUidMenu)
                    {
                        launchWindowType = LaunchItemType.Window;
                    }

                    if (uidBase is IUidAction)
                    {
                        launchWindowType = LaunchItemType.Action;
                    }

                    // Charts, graphs, grids and images all share the Graph type. Because the tests
                    // run in sequence, a later match such as IUidTable or IUidParameter still
                    // overrides them.
                    if (uidBase is IUidChart)
                    {
                        launchWindowType = LaunchItemType.Graph;
                    }

                    if (uidBase is IUidGraph)
                    {
                        launchWindowType = LaunchItemType.Graph;
                    }

                    if (uidBase is IUidGrid)
                    {
                        launchWindowType = LaunchItemType.Graph;
                    }

                    if (uidBase is IUidImage)
                    {
                        launchWindowType = LaunchItemType.Graph;
                    }

                    // Tables are shown as menus. This is the only case that changes the layout
                    // away from the default.
                    if (uidBase is IUidTable)
                    {
                        launchWindowType = LaunchItemType.Window;
                        layoutFormat = LayoutFormat.Table;
                    }

                    // This test is the last one, so a parameter object that also matches an
                    // earlier interface is launched as a Dialog. If it is also a table, the Table
                    // layout set above remains.
                    if (uidBase is IUidParameter)
                    {
                        launchWindowType = LaunchItemType.Dialog;
                    }
                }

                launchDisplayMessage = null;

                // The branch choice is the same as in Invoke. Here the read-only flag comes from
                // RendererBootstrapper.IsReadOnly instead of from the caller, and the parameter
                // change callback and both uid arguments are passed along.
                if (onlineSaveCancelServices is null && offlineSaveCancelServices is null && saveCancelServices != null)
                {
                    launchDisplayMessage = new SubWindowMessage
                    {
                        LaunchItemType = launchWindowType,
                        LayoutFormat = layoutFormat,
                        Uid = uid,
                        UidBase = uidBase,
                        RendererBootstrapper = RendererBootstrapper,
                        IsEditDisplayReadOnly = RendererBootstrapper.IsReadOnly,
                        DeviceScreenViewModel = ParentContent,
                        ParameterChangeNotificationCallback = parameterChangeNotificationCallback,
                        OnlineSaveCancelServices = saveCancelServices,
                        OfflineSaveCancelServices = null,
                        MarkedForTransferParameterHostCallback = IsMarkedForTransferParameterHostCallback,
                        NodeModelHandler = nodeModelHandler,
                        RendererBehavior = RendererBehavior
                    };
                }
                else if (onlineSaveCancelServices != null || offlineSaveCancelServices != null)
                {
                    launchDisplayMessage = new SubWindowMessage
                    {
                        LaunchItemType = launchWindowType,
                        LayoutFormat = layoutFormat,
                        Uid = uid,
                        UidBase = uidBase,
                        RendererBootstrapper = RendererBootstrapper,
                        IsEditDisplayReadOnly = RendererBootstrapper.IsReadOnly,
                        DeviceScreenViewModel = ParentContent,
                        ParameterChangeNotificationCallback = parameterChangeNotificationCallback,
                        OnlineSaveCancelServices = onlineSaveCancelServices,
                        OfflineSaveCancelServices = offlineSaveCancelServices,
                        MarkedForTransferParameterHostCallback = IsMarkedForTransferParameterHostCallback,
                        NodeModelHandler = nodeModelHandler,
                        RendererBehavior = RendererBehavior
                    };
                }

                // The send is handed to the base QueueWork as a work delegate with an empty
                // completion callback, rather than run inline as in Invoke. If Messenger is null,
                // nothing is queued and no error is raised.
                if (Messenger != null)
                {
                    QueueWork(null,
                        workArgs => Messenger.Send(MessengerName.DeviceScreenHost, MessageType.LaunchWindow,
                            launchDisplayMessage),
                        completedArgs => { });
                }
            }
            catch (Exception exception)
            {
                ErrorHandler.HandleError(GetType().Name, "HandleInvokeCallBack",
                    LanguageResource.DeviceScreenResource.ErrorOnInvoke, exception, ErrorDisposition.Critical, null,
                    ErrorDisplayType.Popup);
                throw new Exception(ErrorHandler.ExceptionMessageReThrow);
            }
        }

        /// <summary>
        /// Invokes a base class message object
        /// that when invoked changes the default display to a write all window.
        /// </summary>
        /// <param name="args">object of data to be processed by another method when invoked</param>
        public override void InvokeWriteAsOneWindow(DoWorkEventArgs args)
        {
            // Declared outside the try and initialized to null so the catch can complete it. A
            // failure before the tuple is unpacked leaves it null, and the catch then completes
            // nothing.
            AsyncResult<Velledex.CCS.Common.Status.Status> writeAsOneResult = null;
            IWriteAsOneSpecifier writeAllSpecifier;
            SubWindowMessage launchDisplayMessage;

            try
            {
                // args.Argument must be exactly this tuple of async result and specifier. A null
                // args or any other argument type throws here and ends in the catch below.
                if (args is null ||
                    !(args.Argument is Tuple<AsyncResult<Velledex.CCS.Common.Status.Status>, IWriteAsOneSpecifier>))
                {
                    throw new ArgumentNullException("args");
                }

                Tuple<AsyncResult<Velledex.CCS.Common.Status.Status>, IWriteAsOneSpecifier> writeAsOneArguments =
                    args.Argument as Tuple<AsyncResult<Velledex.CCS.Common.Status.Status>, IWriteAsOneSpecifier>;

                // Item1 is stored before Item2 is used. A null specifier therefore fails at the
                // message construction after the result is known, and that result still gets
                // completed in the catch.
                writeAsOneResult = writeAsOneArguments.Item1;
                writeAllSpecifier = writeAsOneArguments.Item2;

                // Uid and UidBase are left null and the window is driven by the specifier's
                // UidNode passed as ParameterBase. The renderer behavior and change callback come
                // from the specifier rather than this instance, no save/cancel services are set,
                // and the async result travels with the message to the host.
                launchDisplayMessage = new SubWindowMessage
                {
                    LaunchItemType = LaunchItemType.WriteAsOne,
                    LayoutFormat = LayoutFormat.WriteAsOne,
                    Uid = null,
                    UidBase = null,
                    ParameterBase = writeAllSpecifier.UidNode,
                    RendererBootstrapper = RendererBootstrapper,
                    DeviceScreenViewModel = ParentContent,
                    ParameterChangeNotificationCallback = writeAllSpecifier.ParameterChangeNotificationCallback,
                    AsyncResult = writeAsOneResult,
                    MarkedForTransferParameterHostCallback = IsMarkedForTransferParameterHostCallback,
                    NodeModelHandler = nodeModelHandler,
                    RendererBehavior = writeAllSpecifier.RendererBehavior
                };

                // Sent directly on the calling thread, which is the work thread when args comes
                // from a BackgroundWorker-style DoWork call.
                Messenger.Send(MessengerName.DeviceScreenHost, MessageType.LaunchWindow, launchDisplayMessage);
            }
            catch (Exception exc)
            {
                // Unlike the other launch methods, this failure is logged with the Log disposition
                // and not rethrown. The caller learns of it only through the async result.
                ErrorHandler.HandleError(GetType().Name, "InvokeWriteAsOneWindow",
                    @"Failed to launch Write As One window!", exc, ErrorDisposition.Log, null,
                    ErrorDisplayType.Popup);
                // Completes the caller's async result with an Unknown status, so the result is
                // completed even when the window never opened. The null-conditional skips this
                // when the failure happened before the result was taken from the tuple.
                writeAsOneResult?.SetAsCompleted(new Velledex.CCS.Common.Status.Status(null, Velledex.CCS.Common.Status.StatusType.Unknown, false), null, false);
            }
        }
    }
}
