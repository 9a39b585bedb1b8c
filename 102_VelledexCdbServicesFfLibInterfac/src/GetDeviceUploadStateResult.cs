/*
 * Result of asking for a device's upload state: whether the upload is complete, whether it is in
 * progress, and descriptive text, alongside the stack status from FfLibResultBase. All three
 * values are read-only.
 */
namespace Velledex.CdbServices.FfLib.Interfaces
{
    public class GetDeviceUploadStateResult : FfLibResultBase
    {
        public GetDeviceUploadStateResult(bool isUploadComplete, bool isUploadInProgress, string uploadStateInformation,
            FflibErrorCodes ffLibStatus, string ffLibStatusString)
            : base(ffLibStatus, ffLibStatusString)
        {
            IsUploadComplete = isUploadComplete;
            IsUploadInProgress = isUploadInProgress;
            UploadStateInformation = uploadStateInformation;
        }

        public bool IsUploadComplete { get; }

        public bool IsUploadInProgress { get; }

        public string UploadStateInformation { get; }
    }
}
