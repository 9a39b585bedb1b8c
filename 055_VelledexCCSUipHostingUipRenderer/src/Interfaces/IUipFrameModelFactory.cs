/*
 * Builds an Fdi IFrame2 from an audit trail, a frame UI, a version, a call context and the UIP's
 * Guid.
 */
using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using Fdi.Frame;
using Fdi.Frame.Ui;
namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
	public interface IUipFrameModelFactory
	{
		IFrame2 Create(IAuditTrail auditTrail, IFrameUi frameUi, Version version, CallContext callContext, Guid uipId);
	}
}
