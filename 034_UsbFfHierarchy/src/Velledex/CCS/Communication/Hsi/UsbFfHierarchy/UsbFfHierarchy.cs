/*
 * Keeps a list of fieldbus device IDs. When the 770 server is running, the list is seeded from the
 * local host's segments and then kept current through live-list change events. Each event is
 * logged, and the add, remove or remove-then-add work is queued to the thread pool. All access to
 * the dictionary goes through one lock, and GetLiveList hands out a copy. Shutdown unsubscribes
 * from the events and disposes the fieldbus singleton.
 */
namespace Velledex.CCS.Communication.Hsi.UsbFfHierarchy
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;
    using Velledex.FoundationFieldbus;

    public class UsbFfHierarchy : ILiveListProvider
    {
        /// <summary>
        /// Guards _liveList, because the change handlers run on thread-pool threads while
        /// GetLiveList may be called from other threads.
        /// </summary>
        private readonly object lockObj = new object();
        /// <summary>
        /// Both key and value are the device ID; the key gives duplicate checks and removal by ID,
        /// and the values are what GetLiveList returns.
        /// </summary>
        private readonly Dictionary<string, string> _liveList = new Dictionary<string, string>();

        public UsbFfHierarchy()
        {
            // When the server is not running, the list stays empty and no change events are
            // subscribed.
            bool using770Server = Cfg770.Is770ServerRunning();
            if (using770Server)
            {
                if (Fieldbus.Instance.Children.Count != 0)
                {
                    foreach (Segment segment in Host.LocalHost().Children)
                    {
                        foreach (Device device in segment.Children)
                        {
                            string deviceID = device.DeviceId;
                            // Dictionary.Add throws ArgumentException if two devices report the
                            // same ID.
                            _liveList.Add(device.DeviceId, deviceID);
                        }
                    }
                }
                // Subscription happens after seeding, and an Added event for a seeded device is
                // then ignored by UpdateHost's key check.
                LiveList.Instance.LiveListChanges += liveList_LiveListChanges;
            }
        }

        public void Shutdown()
        {
            LiveList.Instance.LiveListChanges -= liveList_LiveListChanges;
            // This disposes the process-wide Fieldbus singleton, not only this object's state.
            Fieldbus.Instance.Dispose();

        }

        public IEnumerable<string> GetLiveList()
        {
            // The values are copied under the lock, so callers get a snapshot they can enumerate
            // while the handlers keep changing the dictionary.
            List<string> deviceList = new List<string>();
            lock (lockObj)
            {
                foreach (var deviceInfo in this._liveList)
                {
                    deviceList.Add(deviceInfo.Value);
                }
            }
            return deviceList;
        }

        private void liveList_LiveListChanges(object sender, LiveListEventArgs e)
        {
            // No list work happens here; each case queues it on the thread pool, so updates apply
            // asynchronously and may finish in a different order than the events arrived.
            switch (e.Change)
            {
                case ChangeType.Added:
                    {
                        Trace.TraceInformation("UsbFfHierarchy device added: " + e.ChangedDevice.DeviceId);
                        ThreadPool.QueueUserWorkItem(UpdateHost, e.ChangedDevice);
                        break;
                    }
                case ChangeType.Changed:
                    {
                        Trace.TraceInformation("UsbFfHierarchy device updated: " + e.ChangedDevice.DeviceId);
                        ThreadPool.QueueUserWorkItem(NotifyLiveList, e.ChangedDevice);
                        break;
                    }
                case ChangeType.Removed:
                    {
                        Trace.TraceInformation("UsbFfHierarchy device removed: " + e.ChangedDevice.DeviceId);
                        ThreadPool.QueueUserWorkItem(RemoveHost, e.ChangedDevice);
                        break;
                    }
                default:
                    break;
            }

        }

        private void RemoveHost(object sender)
        {
            // Arguments that are not devices are ignored, a null or empty ID leaves the list
            // unchanged, and any exception is swallowed.
            if (sender is IPhysicalDevice device)
            {
                lock (lockObj)
                {
                    try
                    {
                        if (string.IsNullOrEmpty(device.DeviceId))
                        {
                            return;
                        }
                        else if (_liveList.ContainsKey(device.DeviceId))
                        {
                            _liveList.Remove(device.DeviceId);
                        }
                    }
                    catch
                    {
                        return;
                    }
                }
            }
            return;
        }

        private void UpdateHost(object sender)
        {
            if (sender is IPhysicalDevice device)
            {
                lock (lockObj)
                {
                    try
                    {
                        // A device at address 0 is never added.
                        if (device.Address == (byte)0)
                        {
                            return;
                        }
                        else if (sender is Host)
                        {
                            return;
                        }
                        else if (sender is Segment)
                        {
                            return;
                        }
                        else if (sender is Device)
                        {
                            if (_liveList.ContainsKey(device.DeviceId))
                            {
                                return;
                            }
                            string deviceId = ((Device)device).DeviceId;
                            _liveList.Add(device.DeviceId, deviceId);
                        }
                    }
                    catch
                    {
                        return;
                    }
                }
            }
            return;
        }

        private void NotifyLiveList(object sender)
        {
            // The lock is held across both calls so that a changed device is removed and re-added
            // as one step, and the locks inside them re-enter on the same thread. For example, a
            // changed device now at address 0 is removed and not re-added.
            lock (this.lockObj)
            {
                RemoveHost(sender);
                UpdateHost(sender);
            }
        }
    }
}
