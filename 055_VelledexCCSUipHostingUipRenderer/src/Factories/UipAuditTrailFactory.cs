/*
 * Creates an AuditTrail for one UIP. The notification service and logger are validated once in the
 * constructor and then shared by every trail. The system id, UIP id, call context and error
 * handler are supplied on each call and bound into the new trail.
 */
using System;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.FdiClientServices;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using Fdi.Frame;

namespace Velledex.CCS.UipHosting.UipRenderer.Factories
{
    public class UipAuditTrailFactory : IUipAuditTrailFactory
    {
        private readonly ILogger _logger;
        private readonly INotificationService _notificationService;


        /// <summary>
        /// Both dependencies are required. The null checks run in parameter order, so when both
        /// arguments are null the exception names notificationService.
        /// </summary>
        public UipAuditTrailFactory(INotificationService notificationService, ILogger logger)
        {
            if (notificationService == null)
            {
                throw new ArgumentNullException("notificationService");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            _notificationService = notificationService;
            _logger = logger;
        }

        /// <summary>
        /// The call context type is written with its full global name here, unlike the other
        /// factories, which import its namespace.
        /// </summary>
        public IAuditTrail Create(SystemId systemId, string uipId, global::Velledex.CCS.Common.Contexts.CallContext callContext, IUipErrorCallback errorHandler)
        {
            return new AuditTrail(_logger, errorHandler, systemId, uipId, callContext, _notificationService);
        }
    }
}
