/*
 * Factory contract that builds an IConfigChangeCounterService from a view, a workspace director
 * and an EddService.
 */
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Bootstrapper.Factories
{
    public interface IConfigChangeCounterServiceFactory
    {
        IConfigChangeCounterService CreateConfigChangeCounterService(IView view, IWorkspaceDirector workspaceDirector, IEddService eddService);
    }
}
