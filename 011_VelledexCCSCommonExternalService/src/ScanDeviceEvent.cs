/*
 * Notification event for a device scan: it pairs a status and a view with the parameter values,
 * and passes the call context to the base event.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Common.ExternalServices.Notification.Interfaces
{
    public class ScanDeviceEvent : NotificationEvent
    {
        public Status.Status Status { get; private set; }
        public IView View { get; private set; }
        public List<ParameterValue> ParameterValues { get; private set; }

        public ScanDeviceEvent(Status.Status status, IView view, List<ParameterValue> values, CallContext context)
            : base(context)
        {
            Status = status;
            View = view;
            // The values are copied into a new list, so later changes to the caller's list leave
            // the event unchanged; a null list throws ArgumentNullException.
            ParameterValues = new List<ParameterValue>(values);
        }
    }
}
