/*
 * Lists named event kinds. Unknown comes first, so it takes the value zero, which is also the
 * default for an unset field of this enum.
 */
namespace Velledex.CdbServices.FfLib.Implementation
{
    public enum FfEventTypes
    {
        Unknown,
        HostUploadComplete,
        HostUploadAborted,
        NewLasEvent,
        NewLiveList,
        NewNodeEvent,
        DeviceUploadComplete,
        DeviceUploadAborted,
        LinkBroken,
        NewUploadState,
        BlockStaticDataChanged,
        BlockStaticDataChangedAndReread,
        NewMibValues,
        SmError
    }
}
