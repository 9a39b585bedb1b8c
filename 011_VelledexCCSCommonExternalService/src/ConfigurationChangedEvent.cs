using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.View;

namespace Velledex.CCS.Common.ExternalServices.Notification.Interfaces
{
    /// <summary>
    /// Reports parameters whose values changed in a view; senders fill ParameterValues after construction.
    /// </summary>
    public class ConfigurationChangedEvent : NotificationEvent
    {
        public IView View { get; private set; }
        public List<ParameterValue> ParameterValues { get; private set; }

        public ConfigurationChangedEvent(IView view, CallContext context)
            : base(context)
        {
            View = view;
            ParameterValues = new List<ParameterValue>();
        }
    }
}
