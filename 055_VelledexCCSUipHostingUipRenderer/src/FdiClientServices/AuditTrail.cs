using System;
using Fdi;
using Fdi.Frame;
using Fdi.Frame.AuditTrail;

using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.UipHosting.Interfaces;

namespace Velledex.CCS.UipHosting.UipRenderer.FdiClientServices
{
    /// <summary>
    /// AuditTrail class used to implement the FDI interface of the same name.  This is designed specifically to
    /// satisfy the needs of the UIP Renderer host by logging audit information to the normal log file as well
    /// as appropriately forwarding it the the notification service.
    /// </summary>
    public class AuditTrail : IAuditTrail
    {
        private readonly string _ownerUipId;
        private readonly SystemId _sourceSystemId;
        private readonly CallContext _callContext;

        private readonly ILogger _logger;
        private readonly IUipErrorCallback _errorHandler;

        private readonly INotificationService _notificationService;

        private const string NotificationTitle = "Category: UIP Audit Entry";
        private const string OnlineNotificationMessage = "Notification Status: Online";
        private const string OfflineNotificationMessage = "Notification Status: Offline";

        /// <summary>
        /// Construct the audit trail instance.
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="errorHandler"></param>
        /// <param name="deviceId"></param>
        public AuditTrail(ILogger logger, IUipErrorCallback errorHandler, SystemId deviceId, string uipId, CallContext callContext, INotificationService notificationService)
        {
            if (logger == null) { throw new ArgumentNullException("logger"); }
            if (errorHandler == null) { throw new ArgumentNullException("errorHandler"); }
            if (deviceId == null) { throw new ArgumentNullException("deviceId"); }
            if (notificationService == null) { throw new ArgumentNullException("notificationService"); }
            if (callContext == null) { throw new ArgumentNullException("callContext"); }

            _sourceSystemId = deviceId;
            _callContext = callContext;
            // uipId is not null-checked; a null value prints as an empty owner in each audit
            // entry.
            _ownerUipId = uipId;

            _logger = logger;
            _errorHandler = errorHandler;

            _notificationService = notificationService;
        }

        /// <summary>
        /// Notification engine to move audit trail information to the right places and flows.
        /// </summary>
        /// <param name="auditTrailNotifications"></param>
        /// <param name="description"></param>
        /// <param name="isOnlineNotification"></param>
        public void Notify(FdiList<AuditTrailNotification> auditTrailNotifications, string description, bool isOnlineNotification)
        {
            try
            {
                string notification = description;

                string onlineOfflineStatus;

                if (!isOnlineNotification)
                {
                    onlineOfflineStatus = OfflineNotificationMessage;
                }
                else
                {
                    onlineOfflineStatus = OnlineNotificationMessage;
                }
                // Layout is title, blank line, description, blank line, online/offline status. A
                // null description formats as empty text.
                notification = String.Format("{0}\n\n{1}\n\n{2}", NotificationTitle, notification, onlineOfflineStatus);

                if (auditTrailNotifications != null)
                {
                    string notificationDescriptors = string.Empty;
                    // Descriptors are joined with single newlines in list order. An entry whose
                    // descriptor is null or empty keeps the accumulator empty, so the next
                    // descriptor starts afresh; an empty list appends just two trailing newlines.
                    auditTrailNotifications.ForEach(a => { notificationDescriptors = string.IsNullOrEmpty(notificationDescriptors) ? a.Descriptor : string.Format("{0}\n{1}", notificationDescriptors, a.Descriptor); });
                    notification = string.Format("{0}\n\n{1}", notification, notificationDescriptors);
                }
                // log audit trail entry
                LogAuditEntry(notification);

                // logs audit trail entry message
                _logger.Log(new LogEntry(notification, System.Diagnostics.TraceEventType.Information));
            }
            catch (Exception e)
            {
                // Every failure, from the notification service or the logger, is rethrown as the
                // FDI unexpected-error exception with the original as inner exception. The
                // notification is sent before the log write, so a logger failure happens after the
                // notification has already gone out.
                throw new FdiUnexpectedErrorException("Failed to log audit trail", e);
            }
        }

        public void LogAuditEntry(string auditEntry)
        {
            // Prefixes the owner line and a blank line. Notify calls this directly, so a caller
            // using this method alone skips both the header formatting and the log file write.
            auditEntry = string.Format("Owner UIP: {0}", _ownerUipId) + "\n" + "\n" + auditEntry;

            _notificationService.ReportNotification(new UipAuditTrailEvent(_sourceSystemId, _callContext, auditEntry));
        }
    }
}
