/*
 * A view shown as a dialog to its owner that also handles enabling a window by native handle,
 * given the calling view.
 */
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
	public interface IModalView
	{
		void ShowAsDialogToOwner();
		void HandleEnableWindow(nint handle, bool enable, IModalView callingView);
	}
}
