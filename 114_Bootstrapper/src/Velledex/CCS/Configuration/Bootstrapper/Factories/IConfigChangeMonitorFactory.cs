/*
 * Factory contract that creates an IConfigChangeMonitor from a view and a workspace director
 * alone.
 */
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Configuration.Common.Interfaces.ConfigChangeMonitor;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Bootstrapper.Factories
{
    public interface IConfigChangeMonitorFactory
    {
        IConfigChangeMonitor Create(IView view, IWorkspaceDirector workspaceDirector);
    }
}
