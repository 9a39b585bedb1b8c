using System;
using Velledex.FoundationFieldbus;

/// <summary>
/// Device may be null when the reported object is not an IPhysicalDevice.
/// </summary>
public class DeviceChangedEventArgs : EventArgs
{
	#region Properties
	public IPhysicalDevice Device { get; private set; }
	public ChangeType Change { get; private set; }
	#endregion Properties

	/// <summary>
	/// Creates an instance of the DeviceChangedEventArgs class.
	/// </summary>
	public DeviceChangedEventArgs(IPhysicalDevice changedDevice, ChangeType change)
	{
		Device = changedDevice;
		Change = change;
	}
}
