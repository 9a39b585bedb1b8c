/*
 * The library's call surface, which inherits IFfEvents so that one object both answers requests
 * and raises the events. Most calls take a specifier object and return a result object, while a
 * few return FflibErrorCodes directly; separate methods turn each family of error enums into a
 * string.
 */
namespace Velledex.CdbServices.FfLib.Interfaces
{

    public interface IFfLib : IFfEvents
    {
        LiveListResult GetLiveList();
        BlockListResult GetBlockList(BlockListSpecifier blockListSpecifier);
        DeviceInfoResult GetDeviceInfo(DeviceInfoSpecifier deviceInfoSpecifier);
        ResponseDataResult ReadParameter(ReadSpecifier readSpecifier);
        HostInfoResults GetHostInfo();
        WriteParamResult WriteParameter(WriteSpecifier writeSpecifier);
        WriteParamResult WritePrimaryLinkMasterFlag(WritePrimaryLinkMasterFlagSpecifier writeSpecifier);
        WriteParamResult WriteDeviceBootClass(WriteDeviceBootClassSpecifier writeDeviceBootClassSpecifier);
        WriteParamResult RestartDevice(RestartDeviceSpecifier restartDeviceSpecifier);
        GetOdResult GetOd(GetOdSpecifier getOdSpecifier);
        /// <summary>
        /// These calls return the code itself, so success is 0 (FflibEcSuccess, also named Success
        /// or Ok) and any other value names the failure.
        /// </summary>
        FflibErrorCodes SetDeviceAddress(SetDeviceAddressSpecifier setDeviceAddressSpecifier);
        FflibErrorCodes SetDeviceTag(SetDeviceTagSpecifier setDeviceTagSpecifier);
        IsSmRequestPendingResult IsSmRequestPending(IsSmPendingRequestSpecifier isSmPendingRequestSpecifier);
        WriteParamResult WriteFbSchedule(WriteFbScheduleSpecifier fbScheduleSpecifier);
        FflibErrorCodes StartStopFunctionBlockBackgroundReadTask(StartStopFunctionBlockBackgroundReadTaskScheduleSpecifier startStopFunctionBlockBackgroundReadTaskScheduleSpecifier);
        WriteParamResult SetPollingAddressRange(SetPollingRangeSpecifier setPollingRangeSpecifier);
        GetDeviceUploadStateResult GetDeviceUploadState(GetDeviceUploadStateSpecifier getDeviceUploadStateSpecifier);
        GetMibOdIndexResult GetMibOdIndex(GetMibOdIndexSpecifier getMibOdIndexSpecifier);
        string GetFfLibErrorString(FflibErrorCodes errorCode);
        string GetSerialCommErrorString(SerialCommErrorCodes errorCode);
        string GetSmErrorString(FflibSystemManagementReasonCode errorCode);
        /// <summary>
        /// Takes the FMS class, code and additional code as raw bytes rather than as the enums; an
        /// FmsErrorClass value casts straight to byte, since byte is its underlying type.
        /// </summary>
        string GetFmsErrorString(byte errorClass, byte errorCode, byte additionalCode);
        void Initialize(InitializeSpecifier ffInitializeSpecifier);
        void Shutdown();
    }
}
