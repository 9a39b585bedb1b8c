/*
 * Trace levels passed when a device screen is created. The members are declared alphabetically, so
 * None is 3.
 */
namespace Velledex.DeviceScreens.Interfaces
{
	public enum DeviceScreenTraceLevel
	{
		Critical,
		Error,
		Information,
		None,
		Verbose,
		Warning
	}
}
