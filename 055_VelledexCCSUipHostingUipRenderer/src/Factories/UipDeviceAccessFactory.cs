/*
 * Creates a DeviceAccessUip for one system and context. A trace, an activity manager and an
 * optional command observer are fixed when the factory is built. The per-call arguments supply the
 * context, call context, subscription and lock managers, logger and launch source. A command
 * observer passed into Create takes precedence over the constructor's observer for that one
 * instance.
 */
using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using Velledex.UIPHosting;
using Fdi.Dtm.Ui;
using Fdi.Frame;

namespace Velledex.CCS.UipHosting.UipRenderer.Factories
{
    public class UipDeviceAccessFactory : IUipDeviceAccessFactory
    {
        private readonly IActivityManager _activityManager;
        private readonly IUipCommandObserver _commandObserver;
        private readonly Fdi.Frame.ITrace _trace;

        /// <summary>
        /// Trace and activity manager are required. The command observer defaults to null and is
        /// stored without a check, so instances may be built with no observer at all.
        /// </summary>
        public UipDeviceAccessFactory(ITrace trace, IActivityManager activityManager, IUipCommandObserver uipCommandObserver = null)
        {
            if (trace == null)
            {
                throw new ArgumentNullException("trace");
            }

            if (activityManager == null)
            {
                throw new ArgumentNullException("activityManager");
            }

            _trace = trace;
            _activityManager = activityManager;
            _commandObserver = uipCommandObserver;
        }

        /// <summary>
        /// Every DeviceAccessUip shares the factory's trace and activity manager. Everything else,
        /// including the subscription and lock managers, belongs to the single call.
        /// </summary>
        public DeviceAccessUip Create(SystemId systemId, Context context, CallContext callContext, ISubscriptionManager subscriptionManager, ILockManager internalLockManager, ILogger logger, LaunchSource launchSource, IUipCommandObserver uipCommandObserver = null)
        {
            // The uipCommandObserver argument of this method is used when given; otherwise
            // the observer given to the constructor is used.
            return new DeviceAccessUip(systemId, context, _trace, _activityManager, subscriptionManager, callContext, logger, internalLockManager, launchSource, uipCommandObserver ?? _commandObserver);
        }
    }
}
