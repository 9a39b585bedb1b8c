using System.Collections.Generic;
using Velledex.CCS.Client.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Interface for IBlockTopLevelFuntionalGroupMenuProvider
    /// </summary>
    public interface IBlockTopLevelFuntionalGroupMenuProvider
    {
        /// <summary>
        /// To Get configure TopLevel FunctionalGroup Menus
        /// </summary>
        IEnumerable<ITopLevelFunctionalGroup> GetConfigureTopLevelFunctionalGroupMenus();

        /// <summary>
        /// To Get Process Variable TopLevel FunctionalGroup Menus
        /// </summary>
        IEnumerable<ITopLevelFunctionalGroup> GetProcessVariableTopLevelFunctionalGroupMenus();

        /// <summary>
        /// To Get Diagnostic TopLevel FunctionalGroup Menus
        /// </summary>
        IEnumerable<ITopLevelFunctionalGroup> GetDiagnosticTopLevelFunctionalGroupMenus();
    }
}
