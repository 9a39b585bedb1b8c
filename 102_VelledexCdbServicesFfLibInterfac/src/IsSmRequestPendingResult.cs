/*
 * Answer to whether a device has a system management request pending, with text about the
 * requesting CPU and the current request, plus the stack status and derived error kind from
 * FfLibResultBase.
 */
namespace Velledex.CdbServices.FfLib.Interfaces
{
    public class IsSmRequestPendingResult : FfLibResultBase
    {
        public IsSmRequestPendingResult(bool isSmRequestPending, string requestingCpuInformation, string currentSmRequestInformation,
            FflibErrorCodes ffLibStatus, string ffLibStatusString)
            : base(ffLibStatus, ffLibStatusString)
        {
            IsSmRequestPending = isSmRequestPending;
            RequestingCpuInformation = requestingCpuInformation;
            CurrentSmRequestInformation = currentSmRequestInformation;
        }

        public bool IsSmRequestPending { get; }

        public string RequestingCpuInformation { get; }

        public string CurrentSmRequestInformation { get; }
    }
}
