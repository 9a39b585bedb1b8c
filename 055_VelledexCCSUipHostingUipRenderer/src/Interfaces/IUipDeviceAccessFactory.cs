/*
 * Creates the DeviceAccessUip for one system from its renderer and call contexts, subscription
 * manager, internal lock manager, logger and launch source. The command observer is optional and
 * defaults to null, so callers without one can leave it out.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using Velledex.UIPHosting;
using Fdi.Dtm.Ui;
namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
	public interface IUipDeviceAccessFactory
	{
		DeviceAccessUip Create(SystemId systemId, Context context, CallContext callContext, ISubscriptionManager subscriptionManager, ILockManager internalLockManager, ILogger logger, LaunchSource launchSource, IUipCommandObserver uipCommandObserver = null);
	}
}
