using System;
using System.ComponentModel;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// This interface is used to lock the device service and exit lock
    /// while editing is in progress.
    /// </summary>
    public interface IDeviceLockStatusViewModel : IDisposable
    {
        /// <summary>
        /// Indicates whether or not the view model is busy working.
        /// </summary>
        bool IsWorking { get; set; }

        /// <summary>
        /// A string representing the lock status of the device.
        /// </summary>
        string LockStatusDisplayString { get; set; }

        /// <summary>
        /// Gets or sets the lock state for the device.
        /// </summary>
        DeviceLockState LockState { get; set; }

        /// <summary>
        /// Ask the CCS Client to lock device for edit.
        /// </summary>
        void LockForEdit();

        /// <summary>
        /// Call back function for exit lock.
        /// </summary>
        /// <param name="obj">DoWorkEventArgs</param>
        void DoExitLock(DoWorkEventArgs obj);
    }
}
