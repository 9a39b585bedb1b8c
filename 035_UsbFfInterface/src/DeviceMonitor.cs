/*
 * Lists the devices on each fieldbus segment and turns live-list changes into DeviceChanged
 * events. The first successful EnumerateDevices call attaches the live-list handler, and Stop
 * detaches it, disposes the fieldbus and clears the flag so that a later enumeration attaches it
 * again. Add, modify and remove notices are each queued to the thread pool, so subscribers run on
 * pool threads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Velledex.CCS.Common.Status;
using Velledex.FoundationFieldbus;

public class DeviceMonitor : IDeviceMonitor
{
    /// <summary>
    /// True while the live-list handler is attached, so repeated enumerations subscribe only once.
    /// </summary>
    private bool fieldbusStarted = false;

    public event EventHandler<DeviceChangedEventArgs> DeviceChanged;

    public IEnumerable<Device> EnumerateDevices()
    {
        List<Device> foundDevices = new List<Device>();

        // This check comes before any fieldbus access, so a stopped service throws before any
        // subscription is made.
        if (!Cfg770.Is770ServerRunning()) throw new StatusException(new Status(ServiceStatus.Unknown, StatusType.Critical, false), "770FieldbusService is not running.");

        if (Fieldbus.Instance.Children.Count != 0) // If there are no segments, there are no devices
        {
            // Each host child is cast to Segment and each segment child to Device, so a child of
            // another type throws InvalidCastException.
            using (IEnumerator<Node> segment = Host.LocalHost().Children.GetEnumerator())
            {
                while (segment.MoveNext())
                {
                    using (IEnumerator<Node> device = ((Segment)segment.Current).Children.GetEnumerator())
                    {
                        while (device.MoveNext())
                        {
                            foundDevices.Add((Device)device.Current);
                        }
                    }
                }
            }
        }

        // This also runs when no segments were found, so devices that are added later are still
        // reported.
        if (!fieldbusStarted)
        {
            LiveList.Instance.LiveListChanges += CCS_FieldbusHost_LiveListChanges;
            fieldbusStarted = true;
        }

        return foundDevices;
    }

    /// <summary>
    /// Change types other than Add, Modified and Remove are ignored. Queuing lets the live-list
    /// caller return without waiting on DeviceChanged subscribers.
    /// </summary>
    private void CCS_FieldbusHost_LiveListChanges(object sender, LiveListEventArgs e)
    {
        if (e.Change == ChangeType.Add)
        {
            Trace.TraceInformation("UsbFfHostWrapper device added: " + e.ChangedDevice.DeviceId);
            ThreadPool.QueueUserWorkItem(Hosts_LiveListAdded, e.ChangedDevice);
        }
        else if (e.Change == ChangeType.Modified)
        {
            Trace.TraceInformation("UsbFfHostWrapper device changed: " + e.ChangedDevice.DeviceId);
            ThreadPool.QueueUserWorkItem(Hosts_LiveListChanged, e.ChangedDevice);
        }
        else if (e.Change == ChangeType.Remove)
        {
            Trace.TraceInformation("UsbFfHostWrapper device removed: " + e.ChangedDevice.DeviceId);
            ThreadPool.QueueUserWorkItem(Hosts_LiveListRemoved, e.ChangedDevice);
        }
    }

    public void Stop()
    {
        LiveList.Instance.LiveListChanges -= CCS_FieldbusHost_LiveListChanges;
        Fieldbus.Instance.Dispose();
        fieldbusStarted = false;
    }

    private void Hosts_LiveListAdded(object state)
    {
        // The device arrives as object; if it is not an IPhysicalDevice, the args carry a null
        // Device.
        DeviceChangedEventArgs args = new DeviceChangedEventArgs(state as IPhysicalDevice, (ChangeType.Add));
        // Nothing is raised when no handler is attached.
        EventHandler<DeviceChangedEventArgs> handler = DeviceChanged;
        if (handler != null) handler(this, args);
    }

    private void Hosts_LiveListRemoved(object state)
    {
        DeviceChangedEventArgs args = new DeviceChangedEventArgs(state as IPhysicalDevice, (ChangeType.Remove));
        // Copying the delegate first means a subscriber removed on another thread between the
        // check and the call cannot cause a NullReferenceException.
        EventHandler<DeviceChangedEventArgs> handler = DeviceChanged;
        if (handler != null) handler(this, args);
    }

    private void Hosts_LiveListChanged(object state)
    {
        DeviceChangedEventArgs args = new DeviceChangedEventArgs(state as IPhysicalDevice, (ChangeType.Modified));
        EventHandler<DeviceChangedEventArgs> handler = DeviceChanged;
        if (handler != null) handler(this, args);
    }
}
