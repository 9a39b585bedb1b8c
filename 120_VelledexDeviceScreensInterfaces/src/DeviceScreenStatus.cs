/*
 * Device screen states reported through DeviceStatusUpdate. The values are implicit and start at
 * 0, so a default value is Loading, not Default.
 */
namespace Velledex.DeviceScreens.Interfaces
{
	public enum DeviceScreenStatus
	{
		Loading,
		Busy,
		MethodRunning,
		MethodAborted,
		MethodFinished,
		Error,
		Ready,
		UnImplemented,
		Created,
		PopUp,
		RendererFailed,
		Disabled,
		Offline,
		Aborted,
		ConfigurationError,
		Default,
		Failed,
		Finished,
		NotInitialized,
		Reset,
		Running,
		Saving,
		UidRendererNotCreated,
		Completed,
		NotOperationalBlocking,
		Normal,
		Idle,
		ErrorRefreshing,
	}
}
