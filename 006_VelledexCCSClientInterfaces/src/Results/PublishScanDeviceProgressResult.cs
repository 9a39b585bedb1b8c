using Velledex.CCS.Common.Data.ScanDeviceProgress;

namespace Velledex.CCS.Client.Interfaces.Results
{
    /// <summary>
    /// This class defines results from PublishScanDeviceProgress service request response.
    /// </summary>
    public class PublishScanDeviceProgressResult : PublishModelResult
    {
        #region public members
        /// <summary>
        /// Data payload for the subscription response.
        /// </summary>
        public SingleResult<ScanDeviceProgress> ScanDeviceProgressResult { get; set; }

        #endregion
    }

}
