using Velledex.CCS.UipHosting.UipRenderer.ViewModels;
namespace Velledex.CCS.UipHosting.UipRenderer.ViewModels
{
	/// <summary>
	/// Renderer states, from Initializing and Ready through Busy and LoadingError to Closing and
	/// Deactivated.
	/// </summary>
	public enum UipRendererState
	{
		Initializing,
		Ready,
		LoadingError,
		Busy,
		Closing,
		Deactivated
	}
}
