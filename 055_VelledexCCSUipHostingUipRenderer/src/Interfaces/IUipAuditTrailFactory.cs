/*
 * Creates an Fdi audit trail for one system and UIP id under a call context, with an error handler
 * supplied by the caller.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.UipHosting.Interfaces;
using Fdi.Frame;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
	public interface IUipAuditTrailFactory
	{
		IAuditTrail Create(SystemId systemId, string uipId, CallContext callContext, IUipErrorCallback errorHandler);
	}
}
