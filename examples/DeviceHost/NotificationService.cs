using System;
using System.Collections.Generic;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;

namespace DeviceHost
{
    /// <summary>
    /// The host's notification sink: keeps every event the layers report (e.g. BreakLockEvent) and raises Reported.
    /// </summary>
    public class NotificationService : INotificationService
    {
        private readonly List<NotificationEvent> _reported = new List<NotificationEvent>();

        public event Action<NotificationEvent> Reported;

        public bool ShouldIncludeUpdateParameters { get; set; }

        public void ReportNotification(NotificationEvent notificationEvent)
        {
            lock (_reported)
            {
                _reported.Add(notificationEvent);
            }
            Reported?.Invoke(notificationEvent);
        }

        /// <summary>The events reported so far, oldest first.</summary>
        public IList<NotificationEvent> GetReported()
        {
            lock (_reported)
            {
                return _reported.ToArray();
            }
        }
    }
}
