/*
 * Adapts the FDI device access interfaces to a CCS activity manager for one connected device, and
 * the instance serves as its own access control, direct access and device model. BeginBrowse
 * rewrites the UIP's node path under the device's online or offline edit branch. It wraps a fresh
 * cancellation source together with the caller's state and starts the work on a background task.
 * When the CCS browse finishes, OnBrowseCompleted ends it, turns each child reference into an FDI
 * BrowseResult through one blocking Name read per child, and completes the shared AsyncResult with
 * either the list or an FdiException. CancelBrowse only flags the cancellation source, the
 * completion path checks that flag before and after conversion, and EndBrowse collects the outcome
 * through EndInvoke.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Fdi;
using Fdi.DeviceAccess;
using Fdi.Frame;
using Fdi.Dtm.Ui;

using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using ReadSpecifier = Velledex.CCS.InformationModel.Interfaces.Specifiers.ReadSpecifier;
using Velledex.CCS.UipHosting.Interfaces;


namespace Velledex.UIPHosting
{
    public partial class DeviceAccessUip : Fdi.DeviceAccess.IDeviceAccess, Fdi.DeviceAccess.IDeviceModel, Fdi.DeviceAccess.IDirectAccess, Fdi.DeviceAccess.IAccessControl
    {
        #region " D E C L A R A T I O N "

        #region " C O N S T A N T "
        private const string _Online = "Online";
        private const string _Offline = "Offline";

        private const string _DeviceSetObjectsPath         = "/Objects/DeviceSet/";
        
        private const string _ViewMax = "ViewMax";
        private const string _Bit = "Bit";        
        private const string _PanelContainerPath = "/ParameterSet";
        private const string _NonEditPath = "/NonEdit";        
        private const string _ViewMin = "ViewMin";
        #endregion

        #region " F I E L D S "
        private bool _disposed = false;
        private readonly object _disposedLock = new object();
        private readonly object _getRequestLock = new object();

        private readonly ILogger logger;
        private readonly Velledex.CCS.UipHosting.Interfaces.LaunchSource launchSource;


        #endregion


        #region " F I E L D S / P R O P E R R I E S ''

        private readonly Fdi.Frame.ITrace trace;
        /// <summary>
        /// Performs every CCS browse and read here, and its RootNodeId anchors the per-child Name
        /// reads during conversion.
        /// </summary>
        private readonly Velledex.CCS.InformationModel.Interfaces.IActivityManager activityManager;
        /// <summary>
        /// Sent along with every per-child Name read issued while converting browse results.
        /// </summary>
        private readonly Velledex.CCS.Common.Contexts.CallContext callContext;
        private readonly ISubscriptionManager subscriptionManager;

        private readonly IUipCommandObserver commandObserver;

        /// <summary>
        /// Every browse path is rebuilt under this device's DeviceSet branch, with its string form
        /// spliced straight into the path in BeginBrowse.
        /// </summary>
        public readonly Velledex.CCS.Common.Data.SystemId ConnectedDeviceSystemId;


        

        readonly DaSupportClass daSupport;


     

        private Fdi.DeviceAccess.IAccessControl _AccessControl;
        /// <summary>
        /// Retrieves an interface to DTM services for access control. The DTM State Manager service is a service separate from the Information Model services.
        /// </summary>
        public Fdi.DeviceAccess.IAccessControl AccessControl
        {
            get { return _AccessControl; }
            private set { _AccessControl = value; }
        }
        /// <summary>
        /// Retrieves an interface to DTM Information Model services for getting DTM information.
        /// </summary>
        private Fdi.DeviceAccess.IDeviceModel _deviceModel;
        public Fdi.DeviceAccess.IDeviceModel DeviceModel
        {
            get { return _deviceModel; }
            private set { _deviceModel = value; }
        }
        /// <summary>
        /// Retrieves an interface to direct DTM services for communications access to devices
        /// </summary>
        private Fdi.DeviceAccess.IDirectAccess _directAccess;
        public Fdi.DeviceAccess.IDirectAccess DirectAccess
        {
            get { return _directAccess; }
            private set { _directAccess = value; }
        }
        private System.Version _version;
        public System.Version Version
        {
            get { return _version; }
            private set { _version = value; }
        }
        private bool _onlineAccessAvailable;
        public bool OnlineAccessAvailable
        {
            get { return _onlineAccessAvailable; }
            private set { _onlineAccessAvailable = value; }
        }

        private ILockManager _InternalLockManager;
        public ILockManager InternalLockManager
        {
            get
            {
                return _InternalLockManager;
            }
            private set
            {
                _InternalLockManager = value;
            }
        }

        #endregion

        #region " EVENTS/DELEGATES "


        #endregion

        #endregion

        #region " C O N S T R U C T O R  /  D E S T R U C T O R   /   D I S P O S E "


        /// <summary>
        /// Parameterized Constructor for creating access member
        /// </summary>
        public DeviceAccessUip(Velledex.CCS.Common.Data.SystemId systemId,
                               Fdi.Dtm.Ui.Context            rendererContext,                                    
                               Fdi.Frame.ITrace trace,
                               Velledex.CCS.InformationModel.Interfaces.IActivityManager activityManager,
                               ISubscriptionManager subscriptionManager,
                               CallContext callContext,
                               Velledex.CCS.Common.Logging.Interfaces.ILogger logger,
                               ILockManager lockManager,
                               Velledex.CCS.UipHosting.Interfaces.LaunchSource launchSource,                              
                               IUipCommandObserver uipCommandObserver = null
            )
        {

            this.ConnectedDeviceSystemId = systemId;

            this.trace = trace;
            this.activityManager = activityManager;
            this.subscriptionManager = subscriptionManager;
            this.callContext = callContext;

            #region " SET PROPERTIES FOR EACH EXTERNAL INTERFACE "

            // Access is reported as available from construction on, and the three interface
            // accessors all return this instance, because the class implements IAccessControl,
            // IDirectAccess and IDeviceModel itself.
            this.OnlineAccessAvailable = true;
            this.AccessControl = this; 
            this.DirectAccess = this;
            this.DeviceModel = this;
            this.Version = new System.Version(1, 0, 0);

            #endregion
            

            #region " CREATE EACH SUPPORT "
        
            this.daSupport = new DaSupportClass(trace);

            #endregion

            // May be null, since the constructor parameter defaults to null.
            this.commandObserver = uipCommandObserver;
            this.logger = logger;
            this.InternalLockManager = lockManager;
            this.launchSource = launchSource;
         
            


        }


        

        #endregion

        #region "DEVICE ACCESS SYNCHRONOUS INTERFACE METHODS "

        

        #endregion

        #region " DEVICE ACCESS ASYNCHRONOUS INTERFACE METHODS "

        /// <summary>
        /// Setup failures never reach the caller as exceptions; they come back as an AsyncResult
        /// that is already completed with an UnexpectedError FdiServiceResultException, to be
        /// picked up through EndBrowse.
        /// </summary>
        public IAsyncResult BeginBrowse(NodeSpecifier nodeToBrowse, AsyncCallback callback, object asyncState)
        {
            string onlineoffline;
            IAsyncResult asr;

            try
            {
                CancelTokenSource cancelTokenSource;

                if (nodeToBrowse.UseOnline)
                {
                    onlineoffline = "Online";
                }
                else
                {
                    onlineoffline = "Offline";
                }

                // For NodePath "/ParameterSet" with UseOnline false this yields
                // "/Objects/DeviceSet/" + the system id + "/Offline/Edit/ParameterSet". The
                // incoming path must therefore begin with a slash, or it fuses onto "Edit".
                NodeSpecifier nodeSpecifierMod = new NodeSpecifier(_DeviceSetObjectsPath + ConnectedDeviceSystemId + "/" + onlineoffline + "/Edit" + nodeToBrowse.NodePath, nodeToBrowse.UseOnline);

                this.trace.TraceEvent(TraceEventTypes.Information, "UIP Hosting - BeginBrowse", string.Format("BeginBrowse - NodePath[{0}], UseOnline[{1}]", nodeToBrowse.NodePath, nodeToBrowse.UseOnline));

                // The CancelTokenSource becomes the AsyncResult's state, which is how
                // OnBrowseCompleted and CancelBrowse later reach the token source; the caller's
                // asyncState travels inside it.
                cancelTokenSource = new CancelTokenSource(new CancellationTokenSource(), asyncState);

                var browseAsyncResult = new AsyncResult<FdiList<BrowseResult>>(callback, cancelTokenSource);
                // Go make the call
                Task.Run(() => DoBrowseAsync(nodeSpecifierMod, browseAsyncResult), cancelTokenSource.CancellationTokenSource.Token);

                // We're done.
                asr = browseAsyncResult;
            }
            catch (Exception ex)
            {
                this.trace.TraceEvent(Fdi.Frame.TraceEventTypes.Error, "UIP Hosting - BeginBrowse", "Issue in Begin Browse operation: " + ex.StackTrace);
                // Unlike the success path, this result is built with the raw asyncState and is
                // completed before it is returned.
                var failedResult = new AsyncResult<FdiList<BrowseResult>>(callback, asyncState);
                // Well, that went well.
                failedResult.SetAsCompleted(null, new Fdi.FdiServiceResultException("operation failed", null, Fdi.DeviceAccess.StatusCode.UnexpectedError), true);
                asr = failedResult;
            }
            return asr;
        }

        private void OnBrowseCompleted(IAsyncResult result)
        {
            // The browse's AsyncState must be the AsyncResult created in BeginBrowse. This cast
            // sits outside the try block, so a mismatch throws out of the callback and never
            // completes the AsyncResult.
            var asyncResult = (AsyncResult<FdiList<BrowseResult>>)result.AsyncState;

            try
            {
                trace.TraceEvent(Fdi.Frame.TraceEventTypes.Information, "UIP Hosting -  DoBrowse", "BeginBrowse - OnBrowseCompleted");
                var cancelTokenSource = (CancelTokenSource)asyncResult.AsyncState;
                var fdiBrowseResults = new FdiList<Fdi.DeviceAccess.BrowseResult>();

                // Returning here keeps this callback from completing an AsyncResult that has
                // already been completed elsewhere.
                if (asyncResult.IsCompleted == true)
                {
                    // Tried and failed.
                    return;
                }
                else
                {
                    // Cancellation is cooperative: CancelBrowse only sets the flag, and the UIP
                    // learns of it here or after conversion through an "operation canceled!"
                    // FdiUnexpectedErrorException.
                    if (cancelTokenSource.CancellationTokenSource.IsCancellationRequested == true)
                    {
                        if (asyncResult.IsCompleted == false)
                        {
                            trace.TraceEvent(Fdi.Frame.TraceEventTypes.Information, "UIP Hosting -  DoBrowse", "C - Browse operation was canceled!");
                            asyncResult.SetAsCompleted(null, new FdiUnexpectedErrorException("operation canceled!"), false);
                        }
                        // tried and failed.
                        return;
                    }
                }              


                FdiException fdiException = null;
                StatusCodes.InformationModelStatus status;

                // Takes the CCS-side IAsyncResult handed to this callback, not the UIP-facing
                // asyncResult.
                var browseResult = activityManager.EndBrowse(result);
                if (browseResult != null && browseResult.Status.IsSuccessful && browseResult.References != null)
                {
                    trace.TraceEvent(Fdi.Frame.TraceEventTypes.Information, "UIP Hosting -  DoBrowse", "BeginBrowse - Successful!");

                    // The conversion issues one read per child and returns null if any exception
                    // occurs. In that case fdiBrowseResults is null.
                    fdiBrowseResults = ConvertCCSBrowseResultToFDI(browseResult);

                    // Checked again because conversion blocks on one read per child and can take a
                    // while, so a cancel that arrives meanwhile wins over a finished list.
                    if (cancelTokenSource.CancellationTokenSource.IsCancellationRequested == true)
                    {
                        trace.TraceEvent(Fdi.Frame.TraceEventTypes.Information, "UIP Hosting -  DoBrowse", "B - Browse operation was canceled!");
                        asyncResult.SetAsCompleted(null, new FdiUnexpectedErrorException("operation canceled!"), false);
                    }
                    else if (fdiBrowseResults == null)
                    {
                        trace.TraceEvent(Fdi.Frame.TraceEventTypes.Error, "UIP Hosting -  DoBrowse", "Browse result conversion failed.");
                        asyncResult.SetAsCompleted(null, new FdiUnexpectedErrorException("Browse result conversion failed"), true);
                    }
                    else if (asyncResult.IsCompleted == false)
                    {
                        trace.TraceEvent(Fdi.Frame.TraceEventTypes.Information, "UIP Hosting -  DoBrowse", "Completing Browse request back to the UIP.");
                        asyncResult.SetAsCompleted(fdiBrowseResults, null, true);
                    }
                }
                else
                {                   
                    // Failure mapping: a null result or null StatusData leaves a plain
                    // FdiException, and Browse_InvalidNodePath or Browse_NodeNotFound become
                    // FdiInvalidNodeException. A Success code, reachable for example when
                    // References is null, becomes FdiUnexpectedErrorException, and every other
                    // code becomes FdiNotSupportedException.
                    fdiException = new FdiException();

                    if (browseResult != null && browseResult.Status.StatusData != null)
                    {
                        status = (StatusCodes.InformationModelStatus)browseResult.Status.StatusData;
                        switch (status)
                        {
                            case StatusCodes.InformationModelStatus.Success:
                                fdiException = new FdiUnexpectedErrorException("Unknown exception");
                                break;
                            case StatusCodes.InformationModelStatus.Browse_InvalidNodePath:
                            case StatusCodes.InformationModelStatus.Browse_NodeNotFound:
                                fdiException = new FdiInvalidNodeException("Invalid node path");
                                break;
                            default:
                                fdiException = new FdiNotSupportedException("Unknown exception");
                                break;
                        }
                    }

                    trace.TraceEvent(Fdi.Frame.TraceEventTypes.Information, "UIP Hosting - DoBrowse", "Exception in Do browse operation");
                    // fdiBrowseResults is still the empty list created above, so the exception is
                    // delivered alongside an empty list rather than null.
                    asyncResult.SetAsCompleted(fdiBrowseResults, fdiException, true);
                }
            }
            catch (Exception ex)
            {
                this.trace.TraceEvent(Fdi.Frame.TraceEventTypes.Error, "UIP Hosting - BeginBrowse", "Issue in OnBrowseCompleted callback operation: " + ex.StackTrace);
                // Any exception, including one from the CCS EndBrowse or the casts above, reaches
                // the UIP only as a bare FdiUnexpectedErrorException.
                asyncResult.SetAsCompleted(null, new Fdi.FdiUnexpectedErrorException(), true);
            }
        }
        




        

        public void CancelBrowse(IAsyncResult asyncResult)
        {
            // Only results created by BeginBrowse are accepted; anything else, null included, is
            // traced and rejected with FdiUnexpectedErrorException.
            var browseAsyncResult = asyncResult as AsyncResult<FdiList<BrowseResult>>;
            trace.TraceEvent(Fdi.Frame.TraceEventTypes.Information, "UIP Hosting -  DoCancelBrowse", "Initiating CancelBrowse operation.");
            if (browseAsyncResult != null)
            {
                // Holds for results from the success path of BeginBrowse, whose state is always a
                // CancelTokenSource.
                var cancelTokenSource = (CancelTokenSource)browseAsyncResult.AsyncState;
                if (browseAsyncResult.IsCompleted == false)
                {
                    CancellationToken cToken;
                    cToken = cancelTokenSource.CancellationTokenSource.Token; //save CancellationToken before calling CancellationTokenSource.Cancel() so that it does not give Object Disposed Exception when accessing CancellationToken

                    // A token from a CancellationTokenSource can always be canceled, and the
                    // IsCancellationRequested test makes a repeated CancelBrowse a no-op; already
                    // completed browses are left untouched.
                    if (cToken.CanBeCanceled == true)
                    {
                        if (cancelTokenSource.CancellationTokenSource.IsCancellationRequested == false)
                        {
                            cancelTokenSource.CancellationTokenSource.Cancel();
                        }
                    }
                }
            }
            else
            {
                trace.TraceEvent(Fdi.Frame.TraceEventTypes.Information, "UIP Hosting -  DoCancelBrowse", "Error: AsyncResult is unknown");
                throw new Fdi.FdiUnexpectedErrorException("asyncresult is unknown");
            }
        }



        /// <summary>
        /// cCvert CCS Browse Result to FDI Browse Result
        /// </summary>
        /// <param name="browseResult"></param>
        /// <returns></returns>
        private FdiList<BrowseResult> ConvertCCSBrowseResultToFDI(Velledex.CCS.InformationModel.Interfaces.Results.BrowseResult browseResult)
        {

            // Each reference becomes one FDI entry whose path joins the parent and child
            // BrowseNames and whose label is the child's Name attribute. Children whose read fails
            // are traced and left out, so the list can be shorter than References, and any
            // exception discards everything and returns null.
            FdiList<Fdi.DeviceAccess.BrowseResult> fdiBrowseResults = new FdiList<Fdi.DeviceAccess.BrowseResult>();
            try
            {

                // Looping over a copy keeps the loop independent of any change to
                // browseResult.References while the reads run.
                foreach (var reference in new List<IReference>(browseResult.References))
                {
                    // With node BrowseName "ParameterSet" and target "Temperature" the path is
                    // "/ParameterSet/Temperature", built from browse names only and not from the
                    // target's full BrowsePath used for the read.
                    string browsePath = "/" + browseResult.Node.BrowseName + "/" + reference.Target.BrowseName;

                    // Asks for the Name attribute alone, rooted at the activity manager's root
                    // node and scoped to the connected device's system id.
                    var specifier = new ReadSpecifier(activityManager.RootNodeId, MonitoredItemTypeResolver.GetBrowsePathWithNoRoot(reference.Target.BrowsePath),
                        new[] { "Name" }, callContext, ConnectedDeviceSystemId);

                    // The empty callback suffices because EndRead is called at once and waits for
                    // the read, so the browse callback thread reads every child in turn.
                    IAsyncResult readAsyncResult = activityManager.BeginRead(specifier, readAsync => { }, null);
                    var ccsReadResult = activityManager.EndRead(readAsyncResult);
                    ReadResult readResult = ConvertCCSReadResultToFDI(ccsReadResult, MonitoredItemTypeResolver.GetBrowsePathWithNoRoot(reference.Target.BrowsePath), callContext, activityManager);

                    // Only a successful read adds an entry, labelled with ToString of
                    // readResult.Value.Value; a null there throws, and the catch below then
                    // returns null for the whole list.
                    if (readResult != null && readResult.StatusCode == Fdi.DeviceAccess.StatusCode.Success)
                    {

                        // add the new element
                        BrowseResult childResult = new BrowseResult(browsePath, reference.Target.BrowseName, readResult.Value.Value.ToString());
                        fdiBrowseResults.Add(childResult);
                    }
                    else
                    {
                        trace.TraceEvent(Fdi.Frame.TraceEventTypes.Error, "UIP Hosting - ConvertCCSBrowseResultToFDI", "ConvertCCSBrowseResultToFDI failed to read parameter attribute" + reference.Target.BrowsePath);
                    }
                }

            }
            catch (Exception ex)
            {
                trace.TraceEvent(Fdi.Frame.TraceEventTypes.Error, "UIP Hosting - ConvertCCSBrowseResultToFDIBrowseResult", "Issue in converting CCS browse result to FDI browse result: " + ex.StackTrace);
                fdiBrowseResults = null;
            }
            return fdiBrowseResults;

        }



 

        public FdiList<BrowseResult> EndBrowse(IAsyncResult asyncResult)
        {
            // Only results from BeginBrowse are accepted, and any other IAsyncResult type fails
            // the cast with InvalidCastException. The list or exception stored through
            // SetAsCompleted is collected by EndInvoke.
            return ((AsyncResult<FdiList<BrowseResult>>)asyncResult).EndInvoke();
        }
        #endregion
    }
}
