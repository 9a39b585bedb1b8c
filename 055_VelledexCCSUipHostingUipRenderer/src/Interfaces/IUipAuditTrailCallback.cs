/*
 * Records one audit entry from its source, event type, event category and reason.
 */
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
	public interface IUipAuditTrailCallback
	{
		void LogAuditEntry(string source, string eventType, string eventCategory, string auditReason);
	}
}
