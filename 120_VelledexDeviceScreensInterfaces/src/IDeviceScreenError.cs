/*
 * Error report for a device screen: device tag, class, method, description, details, exception and
 * display type. Disposition is the only settable member, so it can change after the error is
 * built.
 */
namespace Velledex.DeviceScreens.Interfaces
{
	using System;

	public interface IDeviceScreenError
	{
		string DeviceTag { get; }

		string ClassName { get; }

		string MethodName { get; }

		string ErrorDescription { get; }

		string ErrorDetails { get; }

		Exception Exception { get; }

		ErrorDisplayType ErrorBarDisplayType { get; }

		ErrorDisposition Disposition { get; set; }

		/// <summary>
		/// Needed to show a background html redraw
		/// </summary>
		IContent ParentViewModel { get; }
	}
}
