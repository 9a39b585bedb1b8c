namespace Velledex.DeviceScreens.Interfaces
{
	/// <summary>
	/// Marks a view model that a device screen shows as content (a screen, sub-window or menu
	/// content); messages, errors and pop-ups name the content they belong to by it.
	/// </summary>
	public interface IContent
	{
	}
}
