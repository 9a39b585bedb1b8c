/*
 * Same members as IModalView, but the type and its callingView parameter are IUipModalView.
 */
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
	public interface IUipModalView
	{
		void HandleEnableWindow(nint handle, bool enable, IUipModalView callingView);
		void ShowAsDialogToOwner();
	}
}
