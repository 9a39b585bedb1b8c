/*
 * Routes a menu-override request to the strategy registered for its purpose, keyed by each
 * strategy's Purpose string, such as Configure or Diagnostics.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceMenuServices.Interfaces;

namespace Velledex.CCS.InformationModel.Aliasing
{
    public class MenuMappingResolver : IMenuMappingResolver
    {
        private readonly IDictionary<string, IMenuMappingStrategy> _strategies = new Dictionary<string, IMenuMappingStrategy>();

        public MenuMappingResolver(IEnumerable<IMenuMappingStrategy> menuMappingStrategies)
        {
            foreach (var menuMappingStrategy in menuMappingStrategies)
            {
                // Dictionary.Add throws on a second strategy with the same Purpose, so each
                // purpose must be unique.
                _strategies.Add(menuMappingStrategy.Purpose, menuMappingStrategy);
            }
        }

        public string GetOverridingMenu(SystemId systemId, ReferenceIdentifier referenceIdentifier, string purpose, IEnumerable<string> menuNames)
        {
            // A purpose with no registered strategy throws KeyNotFoundException.
            return _strategies[purpose].GetOverridingMenu(systemId, referenceIdentifier, menuNames);
        }
    }
}
