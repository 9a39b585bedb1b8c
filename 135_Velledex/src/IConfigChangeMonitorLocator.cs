using Velledex.CCS.Common.Data;
using Velledex.CCS.Common;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.ConfigChangeMonitor;

/// <summary>
/// Locates the config change monitor of a system
/// </summary>
public interface IConfigChangeMonitorLocator
{
    /// <summary>
    /// Returns the config change monitor for the given system.
    /// </summary>
    IConfigChangeMonitor GetConfigChangeMonitor(SystemId systemId);
}
