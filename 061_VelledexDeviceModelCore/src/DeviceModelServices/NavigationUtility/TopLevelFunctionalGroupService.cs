/*
 * Caches top-level functional group alias models, one per device browse path and user context. The
 * model factory creates each one on its first request, and later requests with the same key get
 * the cached instance.
 */
using System.Collections.Concurrent;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Client.Interfaces.Specifiers;

namespace Velledex.DeviceModel.Core.DeviceModelServices.NavigationUtility
{
    // Class to create/cache FunctionalGroup Views - help consolidate them/re-use them.
    public class TopLevelFunctionalGroupService : ITopLevelFunctionalGroupService
    {
        private readonly IModelFactory modelFactory;
        private readonly ConcurrentDictionary<string, ITopLevelFunctionalGroupsAlias> topLevelFunctionalGroups = new ConcurrentDictionary<string, ITopLevelFunctionalGroupsAlias>();

        public TopLevelFunctionalGroupService(IModelFactory modelFactory)
        {
            this.modelFactory = modelFactory;
        }

        public ITopLevelFunctionalGroupsAlias CreateTopLevelFunctionalGroupsAlias(IView deviceView, IModelContext modelContext)
        {
            ITopLevelFunctionalGroupsAlias ml = null;

            // The key joins BrowsePath and UserContext with an underscore, so path "A" with
            // context "U" gives "A_U".
            var key = string.Format("{0}_{1}", deviceView.BrowsePath, modelContext.UserContext);
            topLevelFunctionalGroups.TryGetValue(key, out ml);
            if (ml == null)
            {
                ml = modelFactory.Create<ITopLevelFunctionalGroupsAlias, TopLevelFunctionalGroupAliasViewSpecifier>(new TopLevelFunctionalGroupAliasViewSpecifier(deviceView), modelContext);
                // If another thread has already added this key, TryAdd leaves the cached entry in
                // place, and this call returns its own new instance.
                topLevelFunctionalGroups.TryAdd(key, ml);
            }
            return ml;
        }
    }
}
