/*
 * Opens a DTM UI function by its Guid, either modeless or modal, and returns an InvokeId that
 * CloseDtmUiAsync takes to close it.
 */
using System;
using System.Threading.Tasks;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using Fdi;
namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
	public interface IDtmUiService
	{
		Task<InvokeId> OpenDtmUiAsync(Guid functionId);
		Task<InvokeId> OpenDtmUiModalAsync(Guid functionId);
		Task CloseDtmUiAsync(InvokeId invokeId);
	}
}
