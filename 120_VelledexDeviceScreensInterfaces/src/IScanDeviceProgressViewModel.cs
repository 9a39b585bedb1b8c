using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Subscription.Interfaces;
using System;

namespace Velledex.DeviceScreens.Interfaces
{
    /// <summary>
    /// Scan Device Progress ViewModel
    /// </summary>
    public interface IScanDeviceProgressViewModel: IPublishing<PublishScanDeviceProgressResult,SubscribeToModelGoneResult>, IDisposable
    {
        /// <summary>
        /// Gets or sets a value indicating whether the scan initiated is in progresss or not.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is in progress; otherwise, <c>false</c>.
        /// </value>
        bool IsInProgress { get; set; }

        /// <summary>
        /// Gets or sets the scannable parameters count.
        /// </summary>
        /// <value>
        /// The scannable parameters count.
        /// </value>
        int ScannableParametersCount { get; set; }

        /// <summary>
        /// Gets or sets the scanned parameters count.
        /// </summary>
        /// <value>
        /// The scanned parameters count.
        /// </value>
        int ScannedParametersCount { get; set; }
    }
}
