using System;

namespace Velledex.DeviceScreens.Interfaces
{
    /// <summary>
    /// Device Scan Progress Tracker
    /// </summary>
    public interface IScanDeviceProgressTracker: IDisposable
    {
        /// <summary>
        /// Gets the scan device progress view model.
        /// </summary>
        /// <value>
        /// The scan device progress view model.
        /// </value>
        IScanDeviceProgressViewModel ScanDeviceProgressViewModel { get; }
        /// <summary>
        /// Determines whether is in progress.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if a scan is in progress; otherwise, <c>false</c>.
        /// </returns>
        bool IsInProgress();

        /// <summary>
        /// Tracks the specified node details.
        /// </summary>
        /// <param name="nodeDetails">The node details.</param>
        void Track(INodeDetails nodeDetails);
    }
}
