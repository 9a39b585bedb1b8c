/*
 * Builds a subscription manager for one system from the renderer context and a call context.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using Velledex.UIPHosting;
using Fdi.Dtm.Ui;
namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
	public interface ISubscriptionManagerFactory
	{
		ISubscriptionManager Create(SystemId systemId, Context rendererContext, CallContext callContext);
	}
}
