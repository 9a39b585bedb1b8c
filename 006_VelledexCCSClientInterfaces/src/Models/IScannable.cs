using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data.ScanDeviceProgress;
using Velledex.CCS.Common.Subscription.Interfaces;

namespace Velledex.CCS.Client.Interfaces.Models
{
    /// <summary>
    /// Interface for any objects that can be scanned for new devices or lost devices.
    ///
    /// This interface causes the client's API to scan for new or missing devices.
    /// </summary>
    public interface IScannable
    {
        /// <summary>
        /// Gets a direct reading of the scan device progress.
        /// </summary>
        /// <returns>The current scan progress state.</returns>
        SingleResult<ScanDeviceProgress> GetScanDeviceProgress();

        /// <summary>
        /// Cause a device to be scanned for lost and new devices.
        /// </summary>
        /// <returns>result of scan device</returns>
        SingleResult<string> ScanDevice();

        /// <summary>
        /// Subscribes to the progress of a scan device process.
        ///
        /// Upon subscription, the current progress state is send as as an unsolicited message. You'll just use a
        /// non-busy progress text and progress percentage as the state.
        /// </summary>
        /// <param name="callback">Callback to provide the progress update to</param>
        /// <param name="state">Callback state.</param>
        /// <returns>a subscription handle</returns>
        SingleResult<SubscriptionId> SubscribeToScanDeviceProgress(IPublishing<Results.PublishScanDeviceProgressResult, SubscribeToModelGoneResult> callback, object state);

        /// <summary>
        /// Unsubscribe to the current progress regarding the scan of an object
        /// </summary>
        /// <param name="subscriptionId">subscription handle returned by SubscribeToScanDeviceProgress</param>
        /// <returns>result of the unsubscribe</returns>
        SingleResult<string> UnsubscribeToScanDeviceProgress(SubscriptionId subscriptionId);
    }
}
