using System;
using System.Collections.Generic;
using Velledex.FoundationFieldbus;

/// <summary>
/// Interface for the 770 Server.
/// </summary>
public interface IDeviceMonitor
{
	/// <summary>
	/// Raised from a thread-pool thread, not the thread that started enumeration.
	/// </summary>
	event EventHandler<DeviceChangedEventArgs> DeviceChanged;

	IEnumerable<Device> EnumerateDevices();

	void Stop();
}
