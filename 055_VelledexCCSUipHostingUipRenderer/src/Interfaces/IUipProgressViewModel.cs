/*
 * Bindable progress display: a read-only label, a settable message and value, and a cancel action.
 */
using Velledex.CCS.UipHosting.UipRenderer.Common;
namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
	public interface IUipProgressViewModel
	{
		string ProgressLabel { get; }
		string ProgressMessage { get; set; }
		int ProgressValue { get; set; }
		UiActionViewModel CancelUiAction { get; }
	}
}
