/*
 * Receives error information from the UIP renderer.
 */
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
	public interface IUipRendererErrorCallback
	{
		void OnUipRendererError(IUipErrorInformation uipErrorInformation);
	}
}
