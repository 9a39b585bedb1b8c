using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Common.ExternalServices.DeviceMenuServices.Interfaces
{
    /// <summary>
    ///     Chooses, for one menu purpose (such as "Configure"), which of a device's menus is shown for that purpose.
    /// </summary>
    public interface IMenuMappingStrategy
    {
        /// <summary>
        ///     The purpose this strategy serves; at most one strategy a purpose.
        /// </summary>
        string Purpose { get; }

        /// <summary>
        ///     Gets the name of the menu that should be loaded for the purpose.
        /// </summary>
        /// <param name="systemId">The device encompassing the requested node</param>
        /// <param name="referenceIdentifier">the object requesting a specific menu</param>
        /// <param name="menuNames">All of the menu names available on this node</param>
        string GetOverridingMenu(SystemId systemId, ReferenceIdentifier referenceIdentifier, IEnumerable<string> menuNames);
    }
}
