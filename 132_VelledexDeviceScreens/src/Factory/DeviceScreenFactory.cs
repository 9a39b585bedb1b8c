namespace Velledex.DeviceScreens.Factory
{
    using Velledex.DeviceScreens.Common;
    using Velledex.DeviceScreens.Interfaces;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// This factory class handles the type of device screen.
    /// </summary>
    public class DeviceScreenFactory : IDisposable
    {
        /// <summary>
        /// Holds one activator per mode; each CreateDeviceScreen call runs the activator again, so
        /// the result is as fresh as the activator makes it.
        /// </summary>
        private readonly Dictionary<DeviceScreenMode, Func<IDeviceScreenCallback>> deviceScreenCallback = new Dictionary<DeviceScreenMode, Func<IDeviceScreenCallback>>();
        private readonly object deviceScreenLock = new object();

        /// <summary>
        /// Method to register all types of device screen callbacks.
        /// </summary>
        public void RegisterDeviceScreen(
            DeviceScreenMode mode,
            Func<IDeviceScreenCallback> activator)
        {
            lock (this.deviceScreenLock)
            {
                // Dictionary.Add throws ArgumentException when the same mode is registered twice,
                // so each mode can be registered only once until Dispose clears the table.
                this.deviceScreenCallback.Add(mode, activator);
            }
        }

        /// <summary>
        /// Method to create different types of device screens.
        /// </summary>
        public IDeviceScreenCallback CreateDeviceScreen(DeviceScreenMode mode)
        {
            lock (this.deviceScreenLock)
            {
                // An unregistered mode throws KeyNotFoundException. The activator runs while the
                // lock is held, so it must not call back into this factory from another thread.
                return this.deviceScreenCallback[mode]();
            }
        }

        public void Dispose()
        {
            lock (this.deviceScreenLock)
            {
                // After this every create call throws until modes are registered again.
                this.deviceScreenCallback.Clear();
            }
        }
    }
}
