/*
 * Creates an action view model from an untyped action model and handle, tied to one system, one
 * UIP instance and an error callback.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
	public interface IUipActionViewModelFactory
	{
		IUipActionViewModel Create(object actionModel, object actionsModelHandle, SystemId systemId, IUipInstanceId uipInstanceId, IUipErrorCallback uipErrorCallback);
	}
}
