using Velledex.CCS.Common.Contexts;

namespace Velledex.CCS.Common.ExternalServices.Notification.Interfaces
{
    /// <summary>
    /// Base of every event the core reports to the host through INotificationService.ReportNotification;
    /// it carries the call context of the operation that raised it.
    /// </summary>
    public abstract class NotificationEvent
    {
        protected NotificationEvent(CallContext context)
        {
            Context = context;
        }

        public CallContext Context { get; private set; }
    }
}
