namespace Velledex.DeviceScreens.Interfaces
{
	using System.Threading.Tasks;

	public interface IDeviceScreenViewModel
	{
		/// <summary>
		/// Called when the user clicks the Cancel global action.
		/// </summary>
		void Cancel();

		/// <summary>
		/// Called when the user clicks the Save global action.
		/// </summary>
		void Save();

		/// <summary>
		/// Method to close all the Device Screen sub views
		/// </summary>
		/// <returns>A task result</returns>
		Task<bool> CanDeviceScreenClose();

		/// <summary>
		/// Synchronous, unlike CanDeviceScreenClose, so the host can ask without awaiting.
		/// </summary>
		bool CanHostCloseDeviceScreen();

		Task HandleUidRendererClose();
	}
}
