/*
 * Wraps a native fieldbus stack behind IFfLib and IFfEvents: outgoing calls go through
 * PInvokeSignatures, and native notifications come back through FfStkEvent. Each query or write
 * call marshals managed specifier data into a native function, reads the returned status as
 * FflibErrorCodes, copies any native buffer into managed result objects, and frees that buffer.
 * The response-returning calls share one pattern: allocate an FmsResponseIntPtrStruct-sized
 * unmanaged block, let the native call fill it, throw StatusException on AckNackFailed, and attach
 * a CnfErrorResponse when the status is CnfError. Incoming events are decoded from two
 * pointer-sized arguments into specifier objects and raised on thread-pool threads. The one piece
 * of state shared between the event side and the call side is the node address from the latest
 * host LAS event, which GetHostInfo reports.
 */
using System;
using System.Diagnostics;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Velledex.CdbServices.FfLib.Interfaces;
using Velledex.CdbServices.FfLib.PInvoke;

namespace Velledex.CdbServices.FfLib.Implementation
{
    /// <summary>
    /// Each instance owns one stack controller and one set of network management parameters; the
    /// parameters are fixed in the constructor and handed to the controller by Initialize.
    /// </summary>
    public class FfLibImplementation : IFfLib, IFfEvents
    {
        /// <summary>
        /// Configuration source, read only in the constructor for the COM port and the network
        /// management settings.
        /// </summary>
        private readonly FfLibConfigurationData _config;

        /// <summary>
        /// Controller for the native stack session; because it is created by a field initializer,
        /// the constructor body can already use it to fill default network parameters.
        /// </summary>
        private readonly StkControl _stkControl = new StkControl();
        /// <summary>
        /// Network management parameters passed to the stack on Initialize; filled either from
        /// configuration or from the stack's defaults in the constructor.
        /// </summary>
        private readonly NetworkManagementStruct _mnParms = new NetworkManagementStruct();
        /// <summary>
        /// Node address from the most recent NewLasEvent whose host flag was nonzero; stays 0 until
        /// such an event arrives, is written on the event path and is read by GetHostInfo.
        /// </summary>
        private byte _naOfLas;
        /// <summary>
        /// COM port number narrowed to a byte, so a configured value above 255 wraps; for example
        /// 257 becomes 1.
        /// </summary>
        private readonly byte _comport;

        /// <summary>
        /// Resource lookup for serial-communication, system-management and FMS error messages,
        /// keyed by enum member names.
        /// </summary>
        private readonly ResourceManager _resourceManager;

        #region Events
        /// <summary>
        /// Every event here is raised from a thread-pool work item by its matching Process method,
        /// so handlers run off the caller's thread and may run concurrently with one another.
        /// </summary>
        public event EventHandler<EventEmpty> EhHostUploadComplete;
        public event EventHandler<EventHostUploadAbortedSpecifier> EhHostUploadAborted;
        public event EventHandler<EventNewLasSpecifier> EhNewLasEvent;
        public event EventHandler<EventEmpty> EhNewLiveList;
        public event EventHandler<EventNewNodeSpecifier> EhNewNodeEvent;
        public event EventHandler<EventDeviceUploadCompleteSpecifier> EhDeviceUploadComplete;
        public event EventHandler<EventDeviceUploadAbortedSpecifier> EhDeviceUploadAborted;
        public event EventHandler<EventSystemManagementErrorSpecifier> EhSystemManagementError;
        public event EventHandler<EventEmpty> EhLinkBroken;
        public event EventHandler<EventNewUploadStateSpecifier> EhNewUploadState;
        /// <summary>
        /// Raised for BlockStaticDataChanged; the next event shares this argument type but is
        /// raised for BlockStaticDataChangedAndReread.
        /// </summary>
        public event EventHandler<EventNewBlockStaticRevSpecifier> EBlockStaticDataChanged;
        public event EventHandler<EventNewBlockStaticRevSpecifier> EBlockStaticDataChangedAndReread;
        #endregion

        #region Constructor/Init

        /// <summary>
        /// Reads the COM port (default 1) and the optional network management parameters; when the
        /// NetManagement entry is absent, the stack controller supplies default parameters instead.
        /// </summary>
        public FfLibImplementation(FfLibConfigurationData config)
        {
            _config = config;
            _naOfLas = 0x00;
            _comport = (byte) _config.Get<int>(FfLibConfig.ComPort, 1);

            // A null result here selects the default-parameter branch below.
            var nmp = config.Get<NetManagementParams>(FfLibConfig.NetManagement, null);

            if (nmp != null)
            {
                // Copies each configured value into the native parameter structure one field at a
                // time.
                _mnParms.UiSlotTime = nmp.SlotTime;
                _mnParms.UcPerDlpduPhlOverhead = nmp.PerDlpduPhlOverhead;
                _mnParms.UcMaxResponseDelay = nmp.MaxResponseDelay;
                _mnParms.UcFirstUnpolledNodeId = nmp.FirstUnpolledNodeId;
                _mnParms.UiThisLink = nmp.ThisLink;
                _mnParms.UcMinInterPduDelay = nmp.MinInterPduDelay;
                _mnParms.UcNumConsecUnpolledNodeId = nmp.NumConsecUnpolledNodeId;
                _mnParms.UcPreambleExtension = nmp.PreambleExtension;
                _mnParms.UcPostTransGapExtension = nmp.PostTransGapExtension;
                _mnParms.UcMaxInterChanSignalSkew = nmp.MaxInterChanSignalSkew;
                _mnParms.UcTimeSyncClass = nmp.TimeSyncClass;
            }
            else
            {
                // Works during construction because the _stkControl field initializer has already
                // run before the constructor body starts.
                DefaultNetworkManagementParameters(ref _mnParms);
            }


            // Error messages for the lookup methods at the end of the class come from the
            // FflibErrorStrings resource set.
            _resourceManager = FflibErrorStrings.ResourceManager;
        }

        #endregion Constructor/Init

        #region Processing Host Events

        /// <summary>
        /// Raises EhHostUploadComplete on a thread-pool thread; nothing happens when no handler is
        /// attached or the argument is null.
        /// </summary>
        public void ProcessHostUploadCompleteEvent(EventEmpty ahostUploadCompleteInfo)
        {
            // The delegate is copied to a local first, so an unsubscribe between the null check
            // and the queued call cannot leave a null delegate to invoke.
            EventHandler<EventEmpty> ahandler = EhHostUploadComplete;
            if (ahandler != null)
            {
                if (ahostUploadCompleteInfo != null)
                {
                    // The argument travels as the work item's state object and is cast back to its
                    // own type inside the callback.
                    ThreadPool.QueueUserWorkItem(obj => ahandler(this, (EventEmpty) obj), ahostUploadCompleteInfo);
                }
            }
        }

        /// <summary>
        /// Same dispatch pattern as ProcessHostUploadCompleteEvent, here for EhHostUploadAborted.
        /// </summary>
        public void ProcessHostUploadAbortedEvent(EventHostUploadAbortedSpecifier ahostUploadAbortedSpecifierInfo)
        {
            EventHandler<EventHostUploadAbortedSpecifier> ahandler = EhHostUploadAborted;
            if (ahandler != null)
            {
                if (ahostUploadAbortedSpecifierInfo != null)
                {
                    ThreadPool.QueueUserWorkItem(obj => ahandler(this, (EventHostUploadAbortedSpecifier) obj),
                        ahostUploadAbortedSpecifierInfo);
                }
            }
        }

        /// <summary>
        /// Queues EhNewLasEvent; the LAS address bookkeeping has already happened in FfStkEvent
        /// before this is called.
        /// </summary>
        public void ProcessNewLasEvent(EventNewLasSpecifier aNewLasEventInfo)
        {
            EventHandler<EventNewLasSpecifier> ahandler = EhNewLasEvent;
            if (ahandler != null)
            {
                if (aNewLasEventInfo != null)
                {
                    ThreadPool.QueueUserWorkItem(obj => ahandler(this, (EventNewLasSpecifier) obj), aNewLasEventInfo);
                }
            }
        }

        /// <summary>
        /// Queues EhNewLiveList when a handler is attached and the argument is non-null.
        /// </summary>
        public void ProcessNewLiveListEvent(EventEmpty aNewLiveListInfo)
        {
            EventHandler<EventEmpty> ahandler = EhNewLiveList;
            if (ahandler != null)
            {
                if (aNewLiveListInfo != null)
                {
                    ThreadPool.QueueUserWorkItem(obj => ahandler(this, (EventEmpty) obj), aNewLiveListInfo);
                }
            }
        }

        /// <summary>
        /// Queues EhNewNodeEvent with the node address and node event flags decoded in FfStkEvent.
        /// </summary>
        public void ProcessNewNodeEvent(EventNewNodeSpecifier newNodeEventSpecifier)
        {
            EventHandler<EventNewNodeSpecifier> ahandler = EhNewNodeEvent;
            if (ahandler != null)
            {
                if (newNodeEventSpecifier != null)
                {
                    ThreadPool.QueueUserWorkItem(obj => ahandler(this, (EventNewNodeSpecifier) obj),
                        newNodeEventSpecifier);
                }
            }
        }

        /// <summary>
        /// Queues EhSystemManagementError carrying the reason code and description decoded in
        /// FfStkEvent.
        /// </summary>
        public void ProcessSystemManagementError(EventSystemManagementErrorSpecifier systemManagementErrorSpecifier)
        {
            EventHandler<EventSystemManagementErrorSpecifier> ahandler = EhSystemManagementError;
            if (ahandler != null)
            {
                if (systemManagementErrorSpecifier != null)
                {
                    ThreadPool.QueueUserWorkItem(
                        obj => ahandler(this, (EventSystemManagementErrorSpecifier) obj),
                        systemManagementErrorSpecifier);
                }
            }
        }

        /// <summary>
        /// Queues EhDeviceUploadComplete; the specifier holds the raw pointer received from the
        /// stack.
        /// </summary>
        public void ProcessDeviceUploadComplete(EventDeviceUploadCompleteSpecifier aEventDeviceUploadCompleteInfo)
        {
            EventHandler<EventDeviceUploadCompleteSpecifier> ahandler = EhDeviceUploadComplete;
            if (ahandler != null)
            {
                if (aEventDeviceUploadCompleteInfo != null)
                {
                    ThreadPool.QueueUserWorkItem(obj => ahandler(this, (EventDeviceUploadCompleteSpecifier) obj),
                        aEventDeviceUploadCompleteInfo);
                }
            }
        }

        /// <summary>
        /// Queues EhDeviceUploadAborted with the error text and the lp value from the stack.
        /// </summary>
        public void ProcessDeviceUploadAborted(EventDeviceUploadAbortedSpecifier aDeviceUploadAbortedInfo)
        {
            EventHandler<EventDeviceUploadAbortedSpecifier> ahandler = EhDeviceUploadAborted;
            if (ahandler != null)
            {
                if (aDeviceUploadAbortedInfo != null)
                {
                    ThreadPool.QueueUserWorkItem(obj => ahandler(this, (EventDeviceUploadAbortedSpecifier) obj),
                        aDeviceUploadAbortedInfo);
                }
            }
        }

        /// <summary>
        /// Queues EhLinkBroken; the event carries no data beyond its type.
        /// </summary>
        public void ProcessLinkBrokenEvent(EventEmpty aLinkBrokenInfo)
        {
            EventHandler<EventEmpty> ahandler = EhLinkBroken;
            if (ahandler != null)
            {
                if (aLinkBrokenInfo != null)
                {
                    ThreadPool.QueueUserWorkItem(obj => ahandler(this, (EventEmpty) obj), aLinkBrokenInfo);
                }
            }
        }

        /// <summary>
        /// Queues EhNewUploadState with the state text and the lp value from the stack.
        /// </summary>
        public void ProcessNewUploadStateEvent(EventNewUploadStateSpecifier aNewUploadStateInfo)
        {
            EventHandler<EventNewUploadStateSpecifier> ahandler = EhNewUploadState;
            if (ahandler != null)
            {
                if (aNewUploadStateInfo != null)
                {
                    ThreadPool.QueueUserWorkItem(obj => ahandler(this, (EventNewUploadStateSpecifier) obj),
                        aNewUploadStateInfo);
                }
            }
        }

        /// <summary>
        /// Queues EBlockStaticDataChanged for the block revision event decoded in FfStkEvent.
        /// </summary>
        public void ProcessNewBlockStaticRev(EventNewBlockStaticRevSpecifier aEventNewBlockStaticRev)
        {
            EventHandler<EventNewBlockStaticRevSpecifier> ahandler = EBlockStaticDataChanged;
            if (ahandler != null)
            {
                if (aEventNewBlockStaticRev != null)
                {
                    ThreadPool.QueueUserWorkItem(obj => ahandler(this, (EventNewBlockStaticRevSpecifier) obj),
                        aEventNewBlockStaticRev);
                }
            }
        }


        /// <summary>
        /// Queues EBlockStaticDataChangedAndReread; it takes the same specifier type as
        /// ProcessNewBlockStaticRev.
        /// </summary>
        public void ProcesNewBlockParamtersRev(EventNewBlockStaticRevSpecifier aNewBlockParamtersInfo)
        {
            EventHandler<EventNewBlockStaticRevSpecifier> ahandler = EBlockStaticDataChangedAndReread;
            if (ahandler != null)
            {
                if (aNewBlockParamtersInfo != null)
                {
                    ThreadPool.QueueUserWorkItem(obj => ahandler(this, (EventNewBlockStaticRevSpecifier) obj),
                        aNewBlockParamtersInfo);
                }
            }
        }

        #endregion Processing Host Events

        #region IFfEvents Interface Implementation

        /// <summary>
        /// Callback registered with the stack controller in Initialize; type selects an
        /// FfEventTypes member, while wp and lp carry event-specific values, either small integers
        /// or pointers to native UTF-16 strings. A type value matching no case is ignored.
        /// </summary>
        public void FfStkEvent(byte type, IntPtr wp, IntPtr lp)
        {
            switch ((FfEventTypes) type)
            {
                case FfEventTypes.HostUploadComplete:
                    ProcessHostUploadCompleteEvent(new EventEmpty());
                    break;

                case FfEventTypes.HostUploadAborted:
                    // wp points to a UTF-16 string read with PtrToStringUni, which gives null for
                    // a zero pointer; lp is converted through int, which throws OverflowException
                    // for a 64-bit value outside the int range.
                    var hostUploadError = Marshal.PtrToStringUni(wp);
                    ProcessHostUploadAbortedEvent(new EventHostUploadAbortedSpecifier(hostUploadError,
                        (uint) (int) lp));
                    break;

                case FfEventTypes.NewLasEvent:
                    // Only the low byte of each argument is kept: wp gives the node address and
                    // any nonzero lp sets isHost. For example wp = 0x10 with lp = 1 records 0x10
                    // in _naOfLas, while lp = 0 leaves _naOfLas unchanged.
                    var lasNodeAddress = (byte) (int) wp;
                    var isHost = ((byte) (int) lp) != 0;
                    if (isHost)
                    {
                        _naOfLas = lasNodeAddress;
                    }
                    ProcessNewLasEvent(new EventNewLasSpecifier(lasNodeAddress, isHost));
                    break;

                case FfEventTypes.NewLiveList:
                    ProcessNewLiveListEvent(new EventEmpty());
                    break;

                case FfEventTypes.NewNodeEvent:
                    // lp is reinterpreted as an FfNodeEvents value and the low byte of wp as the
                    // node address.
                    var nodeEvents = (FfNodeEvents) (int) lp;
                    ProcessNewNodeEvent(new EventNewNodeSpecifier((byte) (int) wp, nodeEvents));
                    break;

                case FfEventTypes.LinkBroken:
                    ProcessLinkBrokenEvent(new EventEmpty());
                    break;

                case FfEventTypes.DeviceUploadComplete:
                    // wp is passed on as a raw pointer; reading it is left to the specifier.
                    ProcessDeviceUploadComplete(new EventDeviceUploadCompleteSpecifier(wp));
                    break;

                case FfEventTypes.DeviceUploadAborted:
                    var deviceUploadError = Marshal.PtrToStringUni(wp);
                    //We do an operation cast as we want to send (IntPtr) not (int)
                    ProcessDeviceUploadAborted(new EventDeviceUploadAbortedSpecifier(deviceUploadError, lp));
                    break;

                case FfEventTypes.SmError:
                    // lp becomes the system management reason code and wp the description string.
                    var smErrorDescription = Marshal.PtrToStringUni(wp);
                    ProcessSystemManagementError(new EventSystemManagementErrorSpecifier(
                        (FflibSystemManagementReasonCode) (int) lp, smErrorDescription));
                    break;


                case FfEventTypes.NewUploadState:
                    // The state text comes from wp, and lp travels on as a pointer-sized value.
                    var uploadState = Marshal.PtrToStringUni(wp);
                    //We do an operation cast as we want to send (IntPtr) not (int) since progress is uint
                    ProcessNewUploadStateEvent(new EventNewUploadStateSpecifier(uploadState, lp));
                    break;
                case FfEventTypes.BlockStaticDataChanged:
                    // Both block revision events take the block number from the low byte of wp and
                    // pass lp unchanged.
                    ProcessNewBlockStaticRev(new EventNewBlockStaticRevSpecifier((byte) (int) wp, lp));
                    break;
                case FfEventTypes.BlockStaticDataChangedAndReread:
                    ProcesNewBlockParamtersRev(new EventNewBlockStaticRevSpecifier((byte) (int) wp, lp));
                    break;
            }
        }

        #endregion IFfEvents Interface Implementation

        #region Session Control

        /// <summary>
        /// Starts the native session with the constructor's parameters and COM port and registers
        /// FfStkEvent as the event callback; the host tag goes only to debug output, which
        /// Debug.WriteLine writes only in builds with DEBUG defined.
        /// </summary>
        public void Initialize(InitializeSpecifier initializeSpecifier)
        {
            Debug.WriteLine($"Handheld Tag:{initializeSpecifier.HostTag}");

            _stkControl.Initialize(initializeSpecifier, _mnParms, _comport, FfStkEvent);
        }

        /// <summary>
        /// Ends the native session through the stack controller.
        /// </summary>
        public void Shutdown()
        {
            _stkControl.Shutdown();
        }

        #endregion Session Control

        #region Control/Communication Methods

        /// <summary>
        /// Fills mnParms with the stack controller's defaults; the constructor calls this when
        /// configuration has no network management entry.
        /// </summary>
        public void DefaultNetworkManagementParameters(ref NetworkManagementStruct mnParms)
        {
            _stkControl.DefaultNetworkManagementParameters(ref mnParms);
        }

        /// <summary>
        /// Builds the live list from the native device array, then appends a host entry from
        /// GetHostInfo. With three devices reported, the result holds four entries, the host last.
        /// </summary>
        public LiveListResult GetLiveList()
        {
            var ffLibRes = (FflibErrorCodes) PInvokeSignatures.Dragon_FI_GetDeviceList(out var actualNumberInList,
                out var deviceListPtr);

            var retVal = new LiveListResult(ffLibRes, GetFfLibErrorString(ffLibRes));

            //  'actualNumberInList' does not include the host in the live list
            var structPtr = deviceListPtr;

            // Entries lie back to back in native memory, so the pointer advances by the marshaled
            // struct size on each pass.
            for (var i = 0; i < actualNumberInList; i++)
            {
                var liveListItem = (LiveListIntPtrStruct) Marshal.PtrToStructure(structPtr, typeof(LiveListIntPtrStruct));
                retVal.LiveList.Add(new LiveListEntry(liveListItem.nA, liveListItem.Tag, liveListItem.DevId));
                // Any device at node addresses 16 through 19 inclusive sets IsDcsPresent; for
                // example nA 18 sets it and nA 20 does not.
                if (liveListItem.nA >= 16 && liveListItem.nA <= 19)
                {
                    retVal.IsDcsPresent = true;
                }
                structPtr = structPtr + Marshal.SizeOf(liveListItem);
            }

            // GetHostInfo makes its own native call, and its status is not merged into retVal.
            var hostInfoResults = GetHostInfo();
            retVal.LiveList.Add(new LiveListEntry(hostInfoResults.HostLiveListEntry.NodeAddress,
                hostInfoResults.HostLiveListEntry.ByteArrayTag, hostInfoResults.HostLiveListEntry.ByteArrayDeviceId));

            // The device array is released with FreeCoTaskMem, which expects memory from the COM
            // task allocator.
            Marshal.FreeCoTaskMem(deviceListPtr);
            return retVal;
        }
        


        /// <summary>
        /// Combines the last recorded host LAS address with the host's own node address, tag and
        /// device ID from the native host record, then frees that record with FreeCoTaskMem.
        /// </summary>
        public HostInfoResults GetHostInfo()
        {
            var ffLibRes =
                (FflibErrorCodes) PInvokeSignatures.Dragon_FI_GetHostInfo(out var hostInfoPtr);

            var hostInfo = (LiveListIntPtrStruct) Marshal.PtrToStructure(hostInfoPtr, typeof(LiveListIntPtrStruct));
            // _naOfLas is still 0 here until a NewLasEvent with a nonzero host flag has been
            // handled.
            var hostInfoResults = new HostInfoResults(_naOfLas, hostInfo.nA, hostInfo.Tag, hostInfo.DevId,
                ffLibRes,
                GetFfLibErrorString(ffLibRes));

            Marshal.FreeCoTaskMem(hostInfoPtr);
            return hostInfoResults;
        }

        /// <summary>
        /// Fetches a fresh live list on every call and returns the first entry whose DeviceId
        /// compares equal, or null; the appended host entry is included in the search.
        /// </summary>
        public LiveListEntry FindDeviceInLiveList(string deviceId)
        {
            var liveListResult = GetLiveList();
            //   find the device in the live list or return null
            if (liveListResult.LiveList == null || liveListResult.LiveList.Count == 0)
                return null;

            foreach (var liveListEntry in liveListResult.LiveList)
            {
                // CompareTo is a culture-sensitive string comparison; a null deviceId throws
                // NullReferenceException on the first non-null entry.
                if ((liveListEntry != null) && (deviceId.CompareTo(liveListEntry.DeviceId) == 0))
                {
                    return liveListEntry;
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the device's function block list and turns each native entry into a BlockListEntry
        /// with its tag, starting index and profile; the native array is freed afterward.
        /// </summary>
        public BlockListResult GetBlockList(BlockListSpecifier blockListSpecifier)
        {
            var ffLibRes = (FflibErrorCodes) PInvokeSignatures.Dragon_FI_GetFBList(blockListSpecifier.ByteArrayDeviceId,
                out var numberOfLiveListBlocks, out var numberOfLogicalBlocks, 1, out var logicalBlockStatus);

            var retVal = new BlockListResult(ffLibRes, GetFfLibErrorString(ffLibRes));

            //   dereference structure
            var structPtr = logicalBlockStatus;
            // The loop count is numberOfLiveListBlocks; numberOfLogicalBlocks is returned by the
            // call but not read.
            for (var i = 0; i < numberOfLiveListBlocks; i++)
            {
                var blockStatusListItem = (BlockListIntPtrStruct) Marshal.PtrToStructure(structPtr,
                    typeof(BlockListIntPtrStruct));
                // Tags are fixed 32-byte ASCII fields decoded whole, so the resulting string is
                // always 32 characters long and keeps any padding.
                var charBlockTag = new char[32];
                Encoding.ASCII.GetChars(blockStatusListItem.BlockTag, 0, 32, charBlockTag, 0);
                var blockTag = new string(charBlockTag);
                retVal.BlockList.Add(new BlockListEntry(blockTag, blockStatusListItem.uBlockStartingIndex,
                    blockStatusListItem.Profile));
                structPtr = structPtr + Marshal.SizeOf(blockStatusListItem);
            }

            Marshal.FreeCoTaskMem(logicalBlockStatus);

            return retVal;
        }

        /// <summary>
        /// Asks the stack whether the device's upload is complete or in progress and returns both
        /// flags together with the stack's state text.
        /// </summary>
        public GetDeviceUploadStateResult GetDeviceUploadState(
            GetDeviceUploadStateSpecifier getDeviceUploadStateSpecifier)
        {
            const int maxChars = 100;
            bool isUploadComplete;
            bool anUploadIsInProgress;

            // A capacity of 100 is the buffer size offered to the native call for the state text.
            var uploadStateInformation = new StringBuilder(maxChars);

            // Copies exactly the first 33 bytes of the device ID into a new buffer; Array.Copy
            // throws ArgumentException if the source holds fewer.
            var deviceIdByteArray = new byte[33];
            Array.Copy(getDeviceUploadStateSpecifier.ByteArrayDeviceId, deviceIdByteArray, 33);

            var ffLibRes = (FflibErrorCodes) PInvokeSignatures.Dragon_FI_IsDeviceUploadComplete(deviceIdByteArray,
                out isUploadComplete, out anUploadIsInProgress, uploadStateInformation);

            var retVal = new GetDeviceUploadStateResult(isUploadComplete, anUploadIsInProgress,
                uploadStateInformation.ToString(),
                ffLibRes, GetFfLibErrorString(ffLibRes));
            return retVal;
        }

        /// <summary>
        /// Reports whether a system management request is pending, describing the requesting CPU
        /// and the current request in two 100-character buffers.
        /// </summary>
        public IsSmRequestPendingResult IsSmRequestPending(IsSmPendingRequestSpecifier isSmPendingRequestSpecifier)
        {
            const int maxChars = 100;
            bool isPending;

            var requestingCpuInformation = new StringBuilder(maxChars);
            var currentSmRequestInformation = new StringBuilder(maxChars);

            var ffLibRes = (FflibErrorCodes) PInvokeSignatures.Dragon_FI_IsSmRequestPending(
                isSmPendingRequestSpecifier.ByteArrayDeviceId, out isPending, requestingCpuInformation,
                currentSmRequestInformation);

            var retVal = new IsSmRequestPendingResult(isPending, requestingCpuInformation.ToString(),
                currentSmRequestInformation.ToString(), ffLibRes, GetFfLibErrorString(ffLibRes));
            return retVal;
        }
        


        /// <summary>
        /// Passes the device, block number, run flag, reread-on-revision-change flag and update
        /// rate straight to the native monitor call and returns its status unchanged.
        /// </summary>
        public FflibErrorCodes StartStopFunctionBlockBackgroundReadTask(
            StartStopFunctionBlockBackgroundReadTaskScheduleSpecifier startStopFunctionBlockBackgroundReadTaskScheduleSpecifier)
        {
           var ffLibRes =(FflibErrorCodes) PInvokeSignatures.Dragon_FI_StartStopFunctionBlockDataChangeMonitor(
                startStopFunctionBlockBackgroundReadTaskScheduleSpecifier.ByteArrayDeviceId,
                startStopFunctionBlockBackgroundReadTaskScheduleSpecifier.BlockNumber,
                startStopFunctionBlockBackgroundReadTaskScheduleSpecifier.RunBackgroundTask,
                startStopFunctionBlockBackgroundReadTaskScheduleSpecifier.ReadBlockDataIfStaticRevChanged, 
                startStopFunctionBlockBackgroundReadTaskScheduleSpecifier.TaskUpdateRateInMilliSec); 

            return ffLibRes;
        }

        /// <summary>
        /// Returns manufacturer, device type and revision with the native status cast to
        /// FflibErrorCodes and named.
        /// </summary>
        public DeviceInfoResult GetDeviceInfo(DeviceInfoSpecifier deviceInfoSpecifier)
        {
            var ffLibRes =
                PInvokeSignatures.Dragon_FI_GetDeviceTypeInfo(deviceInfoSpecifier.ByteArrayDeviceId, out var manufacturerId, out var deviceType,
                    out var deviceRev);

            var retVal = new DeviceInfoResult(manufacturerId, deviceType, deviceRev, (FflibErrorCodes) ffLibRes,
                GetFfLibErrorString((FflibErrorCodes) ffLibRes));
            return retVal;
        }

        /// <summary>
        /// Looks up the object dictionary base index of a MIB section; a null specifier throws
        /// StatusException with InvalidSpecifier before any native call.
        /// </summary>
        public GetMibOdIndexResult GetMibOdIndex(GetMibOdIndexSpecifier getMibOdIndexSpecifier)
        {
            if (getMibOdIndexSpecifier == null)
            {
                throw new StatusException(new Status(FflibErrorCodes.InvalidSpecifier, StatusType.Unknown, false),
                    "Null getMibOdIndexSpecifier");
            }

            // MibStandardIndex is narrowed to a byte for the native call.
            var ffLibRes =
                PInvokeSignatures.Dragon_FI_GetMibSectionBase(getMibOdIndexSpecifier.ByteArrayDeviceId,
                    (byte) getMibOdIndexSpecifier.MibStandardIndex, out var odIndex);

            var retVal = new GetMibOdIndexResult(odIndex, (FflibErrorCodes) ffLibRes,
                GetFfLibErrorString((FflibErrorCodes) ffLibRes));

            return retVal;
        }

        /// <summary>
        /// Reads one parameter by VFD, OD index and subindex. Success returns the raw response
        /// bytes, CnfError returns no bytes plus a decoded CnfErrorResponse, AckNackFailed throws
        /// StatusException, and any other status returns an empty payload.
        /// </summary>
        public ResponseDataResult ReadParameter(ReadSpecifier readSpecifier)
        {
            var fmsResponseStructSize = Marshal.SizeOf(typeof(FmsResponseIntPtrStruct));
            // Unmanaged block sized to one FmsResponseIntPtrStruct; it is passed by ref to the
            // native call and freed at the end of the normal path.
            var pBackingMemory = Marshal.AllocHGlobal(fmsResponseStructSize);

            var ffLibRes = (FflibErrorCodes) PInvokeSignatures.Dragon_FI_ReadIndexAndReturnResponse(
                readSpecifier.ByteArrayDeviceId,
                (byte) readSpecifier.Vfd, readSpecifier.OdIndex, readSpecifier.SubIndex, ref pBackingMemory);

            // The response struct is read whatever the status, because both the throw path and the
            // CnfError path need fields from it.
            var fmsResponse = (FmsResponseIntPtrStruct) Marshal.PtrToStructure(pBackingMemory,
                typeof(FmsResponseIntPtrStruct));

            bool isSuccessReading;
            switch (ffLibRes)
            {
                case FflibErrorCodes.AckNackFailed:
                    // The exception carries the serial communication status from the response,
                    // while its message text is always the NACK-timeout string.
                    throw new StatusException(
                        new Status(fmsResponse.eSerialCommStatus, StatusType.Communication, false),
                        "During Read Parameter: " +
                        GetSerialCommErrorString(SerialCommErrorCodes.EicTxTransmitNackTimeout));

                case FflibErrorCodes.CnfError:
                    isSuccessReading = false;
                    break;

                case FflibErrorCodes.Success:
                    isSuccessReading = true;
                    break;

                default:
                    isSuccessReading = false;
                    break;
            }

            ResponseDataResult parameterResponse;

            if (isSuccessReading)
            {
                // numBytes decides how many bytes of rawResponse are copied, and the returned
                // array has exactly that length.
                var rawResponse = new byte[fmsResponse.numBytes];
                Array.Copy(fmsResponse.rawResponse, rawResponse, fmsResponse.numBytes);

                parameterResponse = new ResponseDataResult(rawResponse, ffLibRes, GetFfLibErrorString(ffLibRes));
            }
            else
            {
                parameterResponse = new ResponseDataResult(new byte[0], ffLibRes, GetFfLibErrorString(ffLibRes));
            }

            // Runs only for CnfError, whose payload was left empty above.
            if (FflibErrorCodes.CnfError == ffLibRes)
            {
                parameterResponse.CnfErrorResponse = new CnfErrorResponse();
                parameterResponse.CnfErrorResponse.ErrorClass = fmsResponse.ucErrorClass;
                parameterResponse.CnfErrorResponse.ErrorCode = fmsResponse.ucErrorCode;
                // The additional code is narrowed to a byte for the message lookup, while its full
                // value is kept in AdditionalCode.
                parameterResponse.CnfErrorResponse.ErrClassErrCodeString = GetFmsErrorString(
                    fmsResponse.ucErrorClass,
                    fmsResponse.ucErrorCode,
                    (byte) fmsResponse.usAdditionalCode);
                parameterResponse.CnfErrorResponse.HaveAdditionalCode = (fmsResponse.eHaveAdditionalCode != 0) ? true : false;
                parameterResponse.CnfErrorResponse.AdditionalCode = fmsResponse.usAdditionalCode;
            }

            Marshal.FreeHGlobal(pBackingMemory);

            return parameterResponse;
        }

        /// <summary>
        /// Same response handling as ReadParameter, but fetches the object description of one OD
        /// index with the subindex fixed at 0.
        /// </summary>
        public GetOdResult GetOd(GetOdSpecifier getOdSpecifier)
        {
            var fmsResponseStructSize = Marshal.SizeOf(typeof(FmsResponseIntPtrStruct));
            var pBackingMemory = Marshal.AllocHGlobal(fmsResponseStructSize);

            var ffLibRes = (FflibErrorCodes) PInvokeSignatures.Dragon_FI_GetOdIndexAndReturnResponse(
                getOdSpecifier.ByteArrayDeviceId,
                (byte) getOdSpecifier.Vfd, getOdSpecifier.OdIndex, 0x00, ref pBackingMemory);

            var fmsResponse = (FmsResponseIntPtrStruct) Marshal.PtrToStructure(pBackingMemory,
                typeof(FmsResponseIntPtrStruct));

            bool isSuccessReading;
            switch (ffLibRes)
            {
                case FflibErrorCodes.AckNackFailed:
                    throw new StatusException(
                        new Status(fmsResponse.eSerialCommStatus, StatusType.Communication, false),
                        "During Get OD: " +
                        GetSerialCommErrorString(SerialCommErrorCodes.EicTxTransmitNackTimeout));

                case FflibErrorCodes.CnfError:
                    isSuccessReading = false;
                    break;

                case FflibErrorCodes.Success:
                    isSuccessReading = true;
                    break;

                default:
                    isSuccessReading = false;
                    break;
            }

            GetOdResult parameterResponse;

            if (isSuccessReading)
            {
                var rawResponse = new byte[fmsResponse.numBytes];
                Array.Copy(fmsResponse.rawResponse, rawResponse, fmsResponse.numBytes);

                parameterResponse = new GetOdResult(rawResponse, ffLibRes, GetFfLibErrorString(ffLibRes));
            }
            else
            {
                parameterResponse = new GetOdResult(new byte[0], ffLibRes, GetFfLibErrorString(ffLibRes));
            }

            if (FflibErrorCodes.CnfError == ffLibRes)
            {
                parameterResponse.CnfErrorResponse = new CnfErrorResponse();
                parameterResponse.CnfErrorResponse.ErrorClass = fmsResponse.ucErrorClass;
                parameterResponse.CnfErrorResponse.ErrorCode = fmsResponse.ucErrorCode;
                parameterResponse.CnfErrorResponse.ErrClassErrCodeString = GetFmsErrorString(
                    fmsResponse.ucErrorClass,
                    fmsResponse.ucErrorCode,
                    (byte) fmsResponse.usAdditionalCode);
                parameterResponse.CnfErrorResponse.HaveAdditionalCode =
                    (fmsResponse.eHaveAdditionalCode != 0) ? true : false;
                parameterResponse.CnfErrorResponse.AdditionalCode = fmsResponse.usAdditionalCode;
            }

            Marshal.FreeHGlobal(pBackingMemory);

            return parameterResponse;
        }

        /// <summary>
        /// Writes RequestData to one parameter through the same response-buffer pattern as
        /// ReadParameter; AckNackFailed throws and CnfError attaches a CnfErrorResponse.
        /// </summary>
        public WriteParamResult WriteParameter(WriteSpecifier writeSpecifier)
        {
            var fmsResponseStructSize = Marshal.SizeOf(typeof(FmsResponseIntPtrStruct));
            var pBackingMemory = Marshal.AllocHGlobal(fmsResponseStructSize);
            // The data length is sent as a byte, so a length above 255 wraps; 300 bytes would be
            // announced as 44.
            var length = (byte) writeSpecifier.RequestData.Length;
            var ffLibRes = (FflibErrorCodes) PInvokeSignatures.Dragon_FI_WriteIndexAndReturnResponse(
                writeSpecifier.ByteArrayDeviceId,
                (byte) writeSpecifier.Vfd, writeSpecifier.OdIndex, writeSpecifier.SubIndex, writeSpecifier.RequestData,
                length, ref pBackingMemory);

            var fmsResponse = (FmsResponseIntPtrStruct) Marshal.PtrToStructure(pBackingMemory,
                typeof(FmsResponseIntPtrStruct));

            bool isWriteResponseSuccess;
            switch (ffLibRes)
            {
                case FflibErrorCodes.AckNackFailed:
                    throw new StatusException(
                        new Status(fmsResponse.eSerialCommStatus, StatusType.Communication, false),
                        "During Write Parameter: " +
                        GetSerialCommErrorString(SerialCommErrorCodes.EicTxTransmitNackTimeout));

                case FflibErrorCodes.CnfError:
                    isWriteResponseSuccess = true;
                    break;

                case FflibErrorCodes.Success:
                    isWriteResponseSuccess = false;
                    break;

                default:
                    isWriteResponseSuccess = false;
                    break;
            }

            WriteParamResult retVal;

            if (isWriteResponseSuccess)
            {
                var rawResponse = new byte[fmsResponse.numBytes];
                Array.Copy(fmsResponse.rawResponse, rawResponse, fmsResponse.numBytes);
                retVal = new WriteParamResult(rawResponse, ffLibRes, GetFfLibErrorString(ffLibRes));
            }
            else
            {
                retVal = new WriteParamResult(new byte[0], ffLibRes, GetFfLibErrorString(ffLibRes));
            }

            if (FflibErrorCodes.CnfError == ffLibRes)
            {
                retVal.CnfErrorResponse = new CnfErrorResponse();
                retVal.CnfErrorResponse.ErrorClass = fmsResponse.ucErrorClass;
                retVal.CnfErrorResponse.ErrorCode = fmsResponse.ucErrorCode;
                retVal.CnfErrorResponse.ErrClassErrCodeString = GetFmsErrorString(
                    fmsResponse.ucErrorClass,
                    fmsResponse.ucErrorCode,
                    (byte) fmsResponse.usAdditionalCode);
                retVal.CnfErrorResponse.HaveAdditionalCode = (fmsResponse.eHaveAdditionalCode != 0) ? true : false;
                retVal.CnfErrorResponse.AdditionalCode = fmsResponse.usAdditionalCode;
            }

            Marshal.FreeHGlobal(pBackingMemory);
            return retVal;
        }

        /// <summary>
        /// Writes the primary link master flag as 1 or 0, using the same response-buffer and error
        /// pattern as WriteParameter.
        /// </summary>
        public WriteParamResult WritePrimaryLinkMasterFlag(WritePrimaryLinkMasterFlagSpecifier writeSpecifier)
        {
            var fmsResponseStructSize = Marshal.SizeOf(typeof(FmsResponseIntPtrStruct));
            var pBackingMemory = Marshal.AllocHGlobal(fmsResponseStructSize);

            var ffLibRes = (FflibErrorCodes) PInvokeSignatures.Dragon_FI_WritePrimaryLinkMasterFlag(
                writeSpecifier.ByteArrayDeviceId,
                (byte) (writeSpecifier.NewPrimaryLinkMasterFlagValue ? 1 : 0), ref pBackingMemory);

            var fmsResponse = (FmsResponseIntPtrStruct) Marshal.PtrToStructure(pBackingMemory,
                typeof(FmsResponseIntPtrStruct));

            bool isWriteResponseSuccess;
            switch (ffLibRes)
            {
                case FflibErrorCodes.AckNackFailed:
                    throw new StatusException(
                        new Status(fmsResponse.eSerialCommStatus, StatusType.Communication, false),
                        "During Write Primary Link Master Flag: " + GetSerialCommErrorString(
                            SerialCommErrorCodes.EicTxTransmitNackTimeout));

                case FflibErrorCodes.CnfError:
                    isWriteResponseSuccess = true;
                    break;

                case FflibErrorCodes.Success:
                    isWriteResponseSuccess = false;
                    break;

                default:
                    isWriteResponseSuccess = false;
                    break;
            }

            WriteParamResult retVal;

            if (isWriteResponseSuccess)
            {
                var rawResponse = new byte[fmsResponse.numBytes];
                Array.Copy(fmsResponse.rawResponse, rawResponse, fmsResponse.numBytes);
                retVal = new WriteParamResult(rawResponse, ffLibRes, GetFfLibErrorString(ffLibRes));
            }
            else
            {
                retVal = new WriteParamResult(new byte[0], ffLibRes, GetFfLibErrorString(ffLibRes));
            }

            if (FflibErrorCodes.CnfError == ffLibRes)
            {
                retVal.CnfErrorResponse = new CnfErrorResponse();
                retVal.CnfErrorResponse.ErrorClass = fmsResponse.ucErrorClass;
                retVal.CnfErrorResponse.ErrorCode = fmsResponse.ucErrorCode;
                retVal.CnfErrorResponse.ErrClassErrCodeString = GetFmsErrorString(
                    fmsResponse.ucErrorClass,
                    fmsResponse.ucErrorCode,
                    (byte) fmsResponse.usAdditionalCode);
                retVal.CnfErrorResponse.HaveAdditionalCode = (fmsResponse.eHaveAdditionalCode != 0) ? true : false;
                retVal.CnfErrorResponse.AdditionalCode = fmsResponse.usAdditionalCode;
            }

            Marshal.FreeHGlobal(pBackingMemory);
            return retVal;
        }

        /// <summary>
        /// Rejects a null specifier with InvalidSpecifier and a null device ID with
        /// CannotPerformOperationOnHandHeld before any memory is allocated or native call made.
        /// </summary>
        public WriteParamResult WriteDeviceBootClass(WriteDeviceBootClassSpecifier writeDeviceBootClassSpecifier)
        {
            if (writeDeviceBootClassSpecifier == null)
            {
                throw new StatusException(new Status(FflibErrorCodes.InvalidSpecifier, StatusType.Unknown, false),
                    "Null writeDeviceBootClassSpecifier");
            }

            if (writeDeviceBootClassSpecifier.ByteArrayDeviceId == null)
            {
                throw new StatusException(
                    new Status(FflibErrorCodes.CannotPerformOperationOnHandHeld, StatusType.Unknown,
                        false), "Cannot change the boot class in the handheld");
            }


            var fmsResponseStructSize = Marshal.SizeOf(typeof(FmsResponseIntPtrStruct));
            var pBackingMemory = Marshal.AllocHGlobal(fmsResponseStructSize);

            // The boot functional class enum value is narrowed to a single byte.
            var ffLibRes = (FflibErrorCodes) PInvokeSignatures.Dragon_FI_WriteBootOperFunctionalClass(
                writeDeviceBootClassSpecifier.ByteArrayDeviceId,
                (byte) writeDeviceBootClassSpecifier.DeviceBootFunctionalClass, ref pBackingMemory);

            var fmsResponse = (FmsResponseIntPtrStruct) Marshal.PtrToStructure(pBackingMemory,
                typeof(FmsResponseIntPtrStruct));

            bool isWriteResponseSuccess;
            switch (ffLibRes)
            {
                case FflibErrorCodes.AckNackFailed:
                    throw new StatusException(
                        new Status(fmsResponse.eSerialCommStatus, StatusType.Communication, false),
                        "During Write Boot Operating Class: " +
                        GetSerialCommErrorString(SerialCommErrorCodes.EicTxTransmitNackTimeout));

                case FflibErrorCodes.CnfError:
                    isWriteResponseSuccess = true;
                    break;

                case FflibErrorCodes.Success:
                    isWriteResponseSuccess = false;
                    break;

                default:
                    isWriteResponseSuccess = false;
                    break;
            }

            WriteParamResult retVal;

            if (isWriteResponseSuccess)
            {
                var rawResponse = new byte[fmsResponse.numBytes];
                Array.Copy(fmsResponse.rawResponse, rawResponse, fmsResponse.numBytes);
                retVal = new WriteParamResult(rawResponse, ffLibRes, GetFfLibErrorString(ffLibRes));
            }
            else
            {
                retVal = new WriteParamResult(new byte[0], ffLibRes, GetFfLibErrorString(ffLibRes));
            }

            if (FflibErrorCodes.CnfError == ffLibRes)
            {
                retVal.CnfErrorResponse = new CnfErrorResponse();
                retVal.CnfErrorResponse.ErrorClass = fmsResponse.ucErrorClass;
                retVal.CnfErrorResponse.ErrorCode = fmsResponse.ucErrorCode;
                retVal.CnfErrorResponse.ErrClassErrCodeString = GetFmsErrorString(
                    fmsResponse.ucErrorClass,
                    fmsResponse.ucErrorCode,
                    (byte) fmsResponse.usAdditionalCode);
                retVal.CnfErrorResponse.HaveAdditionalCode = (fmsResponse.eHaveAdditionalCode != 0) ? true : false;
                retVal.CnfErrorResponse.AdditionalCode = fmsResponse.usAdditionalCode;
            }

            Marshal.FreeHGlobal(pBackingMemory);
            return retVal;
        }
        


        /// <summary>
        /// Restarts a device by writing its restart type into the restart parameter of the first
        /// block in its block list.
        /// </summary>
        public WriteParamResult RestartDevice(RestartDeviceSpecifier restartDeviceSpecifier)
        {
            // A null DeviceId is taken as the handheld itself and throws instead of returning a
            // status.
            if (restartDeviceSpecifier.DeviceId == null)
            {
                throw new StatusException(
                    new Status(FflibErrorCodes.CannotPerformOperationOnHandHeld, StatusType.Unknown,
                        false), "Cannot restart the handheld processor");
            }

            WriteParamResult retVal;

            // Checks presence in a fresh live list first and returns DeviceNotFound without
            // writing when the ID is absent.
            var liveListEntry = FindDeviceInLiveList(restartDeviceSpecifier.DeviceId);
            if (liveListEntry == null)
            {
                //   did not find the device id
                retVal = new WriteParamResult(new byte[0], FflibErrorCodes.DeviceNotFound,
                    GetFfLibErrorString(FflibErrorCodes.DeviceNotFound));
                return retVal;
            }

            // A second native round trip, after the live list query inside FindDeviceInLiveList.
            var blockListResult =
                GetBlockList(new BlockListSpecifier(restartDeviceSpecifier.DeviceId));


            Debug.Assert(blockListResult != null, @"blockListResult != null");


            // An empty or missing block list returns CannotRestartWithoutResourceBlock without
            // writing.
            if ((blockListResult.BlockList == null) || (blockListResult.BlockList.Count == 0))
            {
                //   device has no resource block
                retVal = new WriteParamResult(new byte[0], FflibErrorCodes.CannotRestartWithoutResourceBlock,
                    GetFfLibErrorString(FflibErrorCodes.CannotRestartWithoutResourceBlock));
                return retVal;
            }

            Debug.Assert(blockListResult.BlockList != null, @"blockListResult.BlockList != null");
            // The first block list entry is taken as the resource block.
            var resourceBlockEntry = blockListResult.BlockList[0];
            // The target is the block's starting OD index plus the Restart offset from
            // VfdIdxResourceBlock, truncated to ushort; if the block started at 400 and the offset
            // were 7, the write would go to index 407.
            var restartOdIndex = (ushort) (resourceBlockEntry.BlockStartingOdIndex +
                                           (byte) VfdIdxResourceBlock.Restart);

            var restartType = new byte[1]
                {(byte) restartDeviceSpecifier.RestartDeviceRestartType};
            // A single byte carrying the restart type is written to subindex 0 of the Working VFD.
            var restartDevWriteSpecifier = new WriteSpecifier(restartDeviceSpecifier.DeviceId,
                restartOdIndex, 0, restartType,
                VfdEnum.Working);
            retVal = WriteParameter(restartDevWriteSpecifier);


            if (retVal.FfLibStatus == FflibErrorCodes.CnfError)
            {
                retVal.FfLibStatus = FflibErrorCodes.Success; //this is success as we got a response from the device
            }

            return retVal;
        }


        /// <summary>
        /// Passes the new and current node address, PD tag, device ID and override flag straight to
        /// the native call and returns its status.
        /// </summary>
        public FflibErrorCodes SetDeviceAddress(SetDeviceAddressSpecifier setDeviceAddressSpecifier)
        {
            var ret = (FflibErrorCodes) PInvokeSignatures.Dragon_FI_SetDeviceAddress(
                setDeviceAddressSpecifier.NewNodeAddress, setDeviceAddressSpecifier.CurrentNodeAddress,
                setDeviceAddressSpecifier.ByteArrayPdTag,
                setDeviceAddressSpecifier.ByteArrayDeviceId, setDeviceAddressSpecifier.OverrideCurrentSmOperation);

            return ret;
        }

        /// <summary>
        /// Passes the new tag, current node address, PD tag, device ID and override flag straight
        /// to the native call and returns its status.
        /// </summary>
        public FflibErrorCodes SetDeviceTag(SetDeviceTagSpecifier setDeviceTagSpecifier)
        {
            var ret = (FflibErrorCodes) PInvokeSignatures.Dragon_FI_SetDeviceTag(setDeviceTagSpecifier.NewDeviceTag,
                setDeviceTagSpecifier.CurrentNodeAddress, setDeviceTagSpecifier.ByteArrayPdTag,
                setDeviceTagSpecifier.ByteArrayDeviceId, setDeviceTagSpecifier.OverrideCurrentSmOperation);

            return ret;
        }

        /// <summary>
        /// Sets the first unpolled node ID, the number of consecutive unpolled IDs and the slot
        /// time; the first native argument is always IntPtr.Zero, and the response handling matches
        /// WriteParameter.
        /// </summary>
        public WriteParamResult SetPollingAddressRange(SetPollingRangeSpecifier setPollingRangeSpecifier)
        {
            var fmsResponseStructSize = Marshal.SizeOf(typeof(FmsResponseIntPtrStruct));
            var pBackingMemory = Marshal.AllocHGlobal(fmsResponseStructSize);

            var ffLibRes = (FflibErrorCodes) PInvokeSignatures.Dragon_FI_SetPollingRange(IntPtr.Zero,
                setPollingRangeSpecifier.FirstUnpolledNodeId,
                setPollingRangeSpecifier.NumConsecUnpolledNodeId, 
                setPollingRangeSpecifier.SlotTime,
                ref pBackingMemory);

            bool isWriteResponseSuccess;
            var fmsResponse = (FmsResponseIntPtrStruct) Marshal.PtrToStructure(pBackingMemory,
                typeof(FmsResponseIntPtrStruct));
            switch (ffLibRes)
            {
                case FflibErrorCodes.AckNackFailed:
                    throw new StatusException(
                        new Status(fmsResponse.eSerialCommStatus, StatusType.Communication, false),
                        "During Set Polling Address: " +
                        GetSerialCommErrorString(SerialCommErrorCodes.EicTxTransmitNackTimeout));

                case FflibErrorCodes.CnfError:
                    isWriteResponseSuccess = true;
                    break;

                case FflibErrorCodes.Success:
                    isWriteResponseSuccess = false;
                    break;

                default:
                    isWriteResponseSuccess = false;
                    break;
            }

            WriteParamResult retVal;
            if (isWriteResponseSuccess)
            {
                var rawResponse = new byte[fmsResponse.numBytes];
                Array.Copy(fmsResponse.rawResponse, rawResponse, fmsResponse.numBytes);
                retVal = new WriteParamResult(rawResponse, ffLibRes, GetFfLibErrorString(ffLibRes));
            }
            else
            {
                retVal = new WriteParamResult(new byte[0], ffLibRes, GetFfLibErrorString(ffLibRes));
            }

            if (FflibErrorCodes.CnfError == ffLibRes)
            {
                retVal.CnfErrorResponse = new CnfErrorResponse();
                retVal.CnfErrorResponse.ErrorClass = fmsResponse.ucErrorClass;
                retVal.CnfErrorResponse.ErrorCode = fmsResponse.ucErrorCode;
                retVal.CnfErrorResponse.ErrClassErrCodeString = GetFmsErrorString(
                    fmsResponse.ucErrorClass,
                    fmsResponse.ucErrorCode,
                    (byte) fmsResponse.usAdditionalCode);
                retVal.CnfErrorResponse.HaveAdditionalCode = (fmsResponse.eHaveAdditionalCode != 0) ? true : false;
                retVal.CnfErrorResponse.AdditionalCode = fmsResponse.usAdditionalCode;
            }

            Marshal.FreeHGlobal(pBackingMemory);
            return retVal;
        }

        /// <summary>
        /// Packs the block schedule entries into one contiguous unmanaged array and writes it
        /// together with the macrocycle duration and scheduling options.
        /// </summary>
        public WriteParamResult WriteFbSchedule(WriteFbScheduleSpecifier fbScheduleSpecifier)
        {
            // The list count has to equal NumOfBlockSchedules, because the unmanaged array is
            // sized from NumOfBlockSchedules while the loop fills one slot per list entry; on a
            // mismatch nothing is allocated or written.
            if (fbScheduleSpecifier.BlockList.Count != fbScheduleSpecifier.NumOfBlockSchedules)
            {
                var retVal = new WriteParamResult(new byte[0], FflibErrorCodes.CannotRestartWithoutResourceBlock,
                    GetFfLibErrorString(FflibErrorCodes.CannotRestartWithoutResourceBlock));
                return retVal;
            }

            // One managed struct is reused for every entry; StructureToPtr copies its current
            // values on each pass.
            var fbScheduleStruct = new FbScheduleIntPtrStruct();

            //   calculate size of one struct
            var fbScheduleStructSize = Marshal.SizeOf(typeof(FbScheduleIntPtrStruct));
            var fmsResponseStructSize = Marshal.SizeOf(typeof(FmsResponseIntPtrStruct));

            //   allocate memory large enough for the function block list which is n
            //   FbScheduleStruct entries
            var fbSchedulePtrStruct = Marshal.AllocHGlobal(fbScheduleStructSize * fbScheduleSpecifier.NumOfBlockSchedules);
            var fbScheduleStructHead = fbSchedulePtrStruct;

            //   allocate memory for response
            var pBackingMemory = Marshal.AllocHGlobal(fmsResponseStructSize);


            //  fill in memory area with function block list entries
            foreach (var oneBlock in fbScheduleSpecifier.BlockList)
            {
                fbScheduleStruct.BlockNumber = oneBlock.BlockNumber;
                fbScheduleStruct.BlockStartTimeOffset = oneBlock.BlockStartTimeOffset;
                fbScheduleStruct.SetBlockModeToAuto = oneBlock.SetBlockModeToAuto;

                // fDeleteOld is false because the freshly allocated slot holds no earlier
                // structure whose references would need releasing.
                Marshal.StructureToPtr(fbScheduleStruct, fbScheduleStructHead, false);
                fbScheduleStructHead = fbScheduleStructHead +
                                       Marshal.SizeOf(oneBlock);
            }

            var ffLibRes = (FflibErrorCodes) PInvokeSignatures.Dragon_FI_WriteFBSchedule(
                fbScheduleSpecifier.ByteArrayDeviceId, fbScheduleSpecifier.SmMacrocycleDuration,
                fbScheduleSpecifier.AutoSchedule,
                fbScheduleSpecifier.PadBetweenBlocksWhenAutoSchedule, 
                fbScheduleSpecifier.NumOfBlockSchedules,
                fbScheduleSpecifier.BlockIndexingModeAbsolute,
                fbSchedulePtrStruct,
                ref pBackingMemory);


            var fmsResponse = (FmsResponseIntPtrStruct) Marshal.PtrToStructure(pBackingMemory,
                typeof(FmsResponseIntPtrStruct));

            bool isWriteResponseSuccess;
            switch (ffLibRes)
            {
                case FflibErrorCodes.AckNackFailed:
                    throw new StatusException(
                        new Status(fmsResponse.eSerialCommStatus, StatusType.Communication,
                            false), "During Set Polling Address: " +
                                    GetSerialCommErrorString(
                                        SerialCommErrorCodes.EicTxTransmitNackTimeout));

                case FflibErrorCodes.CnfError:
                    isWriteResponseSuccess = true;
                    break;

                case FflibErrorCodes.Success:
                    isWriteResponseSuccess = false;
                    break;

                default:
                    isWriteResponseSuccess = false;
                    break;
            }

            WriteParamResult result;
            if (isWriteResponseSuccess)
            {
                var rawResponse = new byte[fmsResponse.numBytes];
                Array.Copy(fmsResponse.rawResponse, rawResponse, fmsResponse.numBytes);
                result = new WriteParamResult(rawResponse, ffLibRes, GetFfLibErrorString(ffLibRes));
            }
            else
            {
                result = new WriteParamResult(new byte[0], ffLibRes, GetFfLibErrorString(ffLibRes));
            }

            if (FflibErrorCodes.CnfError == ffLibRes)
            {
                result.CnfErrorResponse = new CnfErrorResponse();
                result.CnfErrorResponse.ErrorClass = fmsResponse.ucErrorClass;
                result.CnfErrorResponse.ErrorCode = fmsResponse.ucErrorCode;
                result.CnfErrorResponse.ErrClassErrCodeString = GetFmsErrorString(
                    fmsResponse.ucErrorClass,
                    fmsResponse.ucErrorCode,
                    (byte) fmsResponse.usAdditionalCode);
                result.CnfErrorResponse.HaveAdditionalCode = (fmsResponse.eHaveAdditionalCode != 0) ? true : false;
                result.CnfErrorResponse.AdditionalCode = fmsResponse.usAdditionalCode;
            }

            // Both unmanaged buffers, the response block and the schedule array, are released on
            // the normal path.
            Marshal.FreeHGlobal(pBackingMemory);
            Marshal.FreeHGlobal(fbSchedulePtrStruct);
            return result;
        }

        /// <summary>
        /// Returns the enum member name, for example "Success"; a value with no named member yields
        /// its number as text.
        /// </summary>
        public string GetFfLibErrorString(FflibErrorCodes errorCode)
        {
            return errorCode.ToString();
        }

        /// <summary>
        /// Looks up a resource string named after the enum member; ResourceManager.GetString
        /// returns null when no such resource exists.
        /// </summary>
        public string GetSerialCommErrorString(SerialCommErrorCodes errorCode)
        {
            var errorMsg = _resourceManager.GetString(errorCode.ToString());
            return errorMsg;
        }

        /// <summary>
        /// Same lookup as GetSerialCommErrorString, here for system management reason codes.
        /// </summary>
        public string GetSmErrorString(FflibSystemManagementReasonCode errorCode)
        {
            var errorMsg = _resourceManager.GetString(errorCode.ToString());
            return errorMsg;
        }

        /// <summary>
        /// Builds a 16-bit key with the error class in the high byte and a detail code in the low
        /// byte, then uses the matching FmsErrorCodes member name as the resource key.
        /// </summary>
        public string GetFmsErrorString(byte errorClass, byte errorCode, byte additionalCode)
        {
            // Class 3 with code 5 gives 0x0305, or 773; a class of 0x80 or more sets the sign bit,
            // so class 0x80 gives -32768 as a short.
            var errorKey = (short)(errorClass << 8);
            var eClass = (FmsErrorClass) errorClass;
            // For the Block class a nonzero additional code takes the low byte in place of the
            // error code; an additional code of 0 keeps the error code.
            if ((eClass == FmsErrorClass.Block) && (additionalCode != 0x00))
            {
                errorKey = (short) (errorKey + additionalCode);
            }
            else
            {
                errorKey = (short) (errorKey + errorCode);
            }

            // A key that matches no FmsErrorCodes member yields its number as the name used for
            // the lookup.
            var errorEnum = (FmsErrorCodes) errorKey;
            var errorMsg = _resourceManager.GetString(errorEnum.ToString());

            // When no resource exists for the key, the FF_NO_ERROR message is returned instead.
            if (errorMsg == null)
            {
                errorMsg = _resourceManager.GetString(FmsErrorCodes.FF_NO_ERROR.ToString());
            }

            return errorMsg;
        }

        #endregion Control/Communication Methods
    }
}
