using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using System.Collections.Generic;

namespace Velledex.CCS.InformationModel.Aliasing
{
    /// <summary>
    ///     Provides an interface for discovering alternate device menus for aliasing.
    /// </summary>
    public interface IMenuMappingResolver
    {
        /// <summary>
        ///     Gets the name of the method that should be loaded instead of the given method
        /// </summary>
        /// <param name="systemId">The device encompassing the requested node</param>
        /// <param name="referenceIdentifier">the object requesting a specific menu</param>
        /// <param name="purpose">the Purpose of the requested menu</param>
        /// <param name="menuNames">All of the menu names available on this node</param>
        /// <returns>The name of the menu that the configuration framework says to load. If there are
        /// no menu mappings to be applied, it simply returns the reference identifier as given.</returns>
        string GetOverridingMenu(SystemId systemId, ReferenceIdentifier referenceIdentifier, string purpose, IEnumerable<string> menuNames);
    }
}
