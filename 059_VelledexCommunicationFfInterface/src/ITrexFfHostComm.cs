/*
 * Defines the result types and the contract for a Foundation Fieldbus host link that answers
 * synchronous requests and raises events toward subscribers. Requests take a specifier object and
 * return either a bare FflibErrorCodes status or a result object that carries status and data.
 * Asynchronous notifications such as live lists, upload progress and disconnects arrive through
 * the events, not as return values.
 */
using System;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CdbServices.FfLib.Interfaces;

namespace Velledex.Communication.Ff.Interfaces
{
    /// <summary>
    /// Carries the id of the device involved when the host disconnects, as passed to the
    /// HostDisconnect event; the setter is protected, so only derived types can change it.
    /// </summary>
    public class HostDisconnectResult
    {
        public string DeviceId { get; protected set; }

        public HostDisconnectResult(string deviceId)
        {
            DeviceId = deviceId;
        }
    }

    public class LinkMasterCapabilityResult : GetMibOdIndexResult
    {
        public bool IsLinkMasterCapable;

        /// <summary>
        /// The base constructor runs first, then the capability flag is derived from the
        /// object-dictionary index.
        /// </summary>
        public LinkMasterCapabilityResult(ushort baseOdIndex, FflibErrorCodes ffLibStatus, string ffLibStatusString) : base(baseOdIndex, ffLibStatus, ffLibStatusString)
        {
            // Any non-zero index counts as capable: 0 gives false, 0x0100 gives true. The field is
            // public, so callers can still overwrite it later.
            IsLinkMasterCapable = baseOdIndex != 0;
        }
    }

    public class BootFunctionalClassResult : ResponseDataResult
    {
        public DeviceBootFunctionalClassEnum BootFunctionalClass;

        /// <summary>
        /// Pairs the raw response bytes with the decoded boot class, so callers get both without
        /// re-parsing.
        /// </summary>
        public BootFunctionalClassResult(byte[] responseData, FflibErrorCodes ffLibStatus, string ffLibStatusDesc, DeviceBootFunctionalClassEnum bootFunctionalClass) : 
            base(responseData, ffLibStatus, ffLibStatusDesc)
        {
            BootFunctionalClass = bootFunctionalClass;
        }
    }

    public interface ITrexFfHostComm : IFfHostComm
    {
        LiveListResult GetLiveList();
        BlockListResult GetBlockList(BlockListSpecifier blockListSpecifier);

        /// <summary>
        /// Address and tag writes report only a status code, with no payload.
        /// </summary>
        FflibErrorCodes SetDeviceAddress(SetDeviceAddressSpecifier setDeviceAddressSpecifier);

        FflibErrorCodes SetDeviceTag(SetDeviceTagSpecifier setDeviceTagSpecifier);

        WriteParamResult WriteFbSchedule(WriteFbScheduleSpecifier writeFbScheduleSpecifier);

        WriteParamResult WritePrimaryLinkMasterFlag(WritePrimaryLinkMasterFlagSpecifier writePrimaryLinkMasterFlagSpecifier);

        WriteParamResult SetMaxPollingAddressRange();

        FflibErrorCodes FbBackgroundReadTask(StartStopFunctionBlockBackgroundReadTaskScheduleSpecifier fbBackgroundReadTaskScheduleSpecifier);

        GetDeviceUploadStateResult GetDeviceUploadState(GetDeviceUploadStateSpecifier getDeviceUploadStateSpecifier);

        WriteParamResult WriteDeviceBootClass(WriteDeviceBootClassSpecifier writeDeviceBootClassSpecifier);

        WriteParamResult RestartDevice(RestartDeviceSpecifier restartDeviceSpecifier);

        HostInfoResults GetHostInfo();

        IsSmRequestPendingResult IsSmRequestPending(IsSmPendingRequestSpecifier isSmPendingRequestSpecifier);

        BootFunctionalClassResult ReadBootFunctionalClass(string deviceId);

        /// <summary>
        /// Takes any Enum, so any error-code enum can be passed, not only FflibErrorCodes.
        /// </summary>
        string GetLocalizedFfErrorString(Enum errorCode);

        /// <summary>
        /// FMS errors are described by a class, code and additional-code byte triple rather than an
        /// enum.
        /// </summary>
        string GetFmsErrorString(byte errorClass, byte errorCode, byte additionalCode);
        LinkMasterCapabilityResult ReadLinkMasterCapability(string deviceId);

        event Action<LiveListResult> NewLiveList;

        event Action<EventDeviceUploadCompleteSpecifier> DeviceUploadComplete;

        event Action<EventDeviceUploadAbortedSpecifier> DeviceUploadAborted;

        event Action<EventSystemManagementErrorSpecifier> SystemManagementError;

        event Action<EventNewNodeSpecifier> NewNode;

        event Action<EventNewLasSpecifier> NewLas;

        event Action<EventNewBlockStaticRevSpecifier> BlockStaticDataChanged;

        /// <summary>
        /// Uses the same payload type as BlockStaticDataChanged, so subscribers tell the two cases
        /// apart only by which event fired.
        /// </summary>
        event Action<EventNewBlockStaticRevSpecifier> BlockStaticDataChangedAndReread;

        event Action<EventNewUploadStateSpecifier> NewUploadState;

        event Action<HostDisconnectResult> HostDisconnect;

        /// <summary>
        /// Carries no payload; subscribers learn only that shutdown finished.
        /// </summary>
        event Action ShutdownCompleted;
    }
}
