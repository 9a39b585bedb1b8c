/*
 * A window shell is either ready or showing a progress bar.
 */
using Velledex.CCS.UipHosting.UipRenderer.ViewModels;
namespace Velledex.CCS.UipHosting.UipRenderer.ViewModels
{
	public enum UipWindowShellState
	{
		Ready,
		ShowingProgressBar
	}
}
