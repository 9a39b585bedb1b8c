using Velledex.CCS.Common.Data.ScanDeviceProgress;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    /// <summary>
    /// The Result object for the GetScanDeviceProgress method on an IConfigurationClient.
    /// </summary>
    public class GetScanDeviceProgressResult
    {
        /// <summary>
        /// The Status parameter of this object indicates the reason
        /// this method failed or succeeded.
        /// </summary>
        public Status Status { get; set; }
        /// <summary>
        /// The ScanDeviceProgress element contains the result of a successful
        /// call to GetScanDeviceProgress.
        /// </summary>
        public ScanDeviceProgress ScanDeviceProgress { get; set; }

        /// <summary>
        /// Create a new GetScanDeviceProgressResult.
        /// </summary>
        public GetScanDeviceProgressResult()
        {
        }

        /// <summary>
        /// Create a new GetScanDeviceProgressResult with the indicated status and progress.
        /// </summary>
        public GetScanDeviceProgressResult(Status status, ScanDeviceProgress scanDeviceProgress)
        {
            // Both values are taken without checks, and the public setters let either be replaced
            // later. A null status or progress is therefore possible both at construction and
            // afterwards, including after the parameterless constructor.
            Status = status;
            ScanDeviceProgress = scanDeviceProgress;
        }
    }
}
