/*
 * Contract for receiving notification events, plus a flag asking whether update parameters should
 * be included.
 */
namespace Velledex.CCS.Common.ExternalServices.Notification.Interfaces
{
    public interface INotificationService
    {
        void ReportNotification(NotificationEvent notificationEvent);
        bool ShouldIncludeUpdateParameters { get; }
    }
}
