/*
 * Creates a device screen from a trace level, a call context and a screen type.
 */
namespace Velledex.DeviceScreens.Interfaces
{
	using Velledex.CCS.Common.Contexts;
	
	public interface IDeviceScreenFactory
	{
		IDeviceScreenCallback CreateDeviceScreen(DeviceScreenTraceLevel traceLevel, CallContext callContext, DeviceScreenType deviceScreenType);
	}
}
