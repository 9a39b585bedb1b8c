using System.Collections.Generic;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceModel.Core.Interfaces
{
    /// <summary>
    /// Defines a menu build specifications.
    /// </summary>
    public interface IMenuBuilderSpecifier
    {
        /// <summary>
        /// The device view scope.
        /// </summary>
        IView View { get; }

        /// <summary>
        /// The list of device menu
        /// </summary>
        List<DeviceMenu> Menus { get; }

        /// <summary>
        /// The set of menu rules
        /// </summary>
        List<IMenuRule> MenuRules { get; }
    }
}
