using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.View;

namespace Velledex.CCS.Common.ExternalServices.Notification.Interfaces
{
    /// <summary>
    /// Reports a new value of a device's configuration change counter in a view, so the host can
    /// tell that the device's configuration was changed.
    /// </summary>
    public class ConfigChangeCounterChangedEvent : NotificationEvent
    {
        public IView View { get; private set; }
        public ParameterValue ParameterValue { get; private set; }

        public ConfigChangeCounterChangedEvent(IView view, ParameterValue parameterValue, CallContext context)
            : base(context)
        {
            View = view;
            ParameterValue = parameterValue;
        }
    }
}
