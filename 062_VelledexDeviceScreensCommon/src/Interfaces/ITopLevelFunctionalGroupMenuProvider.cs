/*
 * Returns menu information for the configure, process variable and diagnostic top-level functional
 * groups, and the configure menu can also be requested for one device view.
 */
using Velledex.CCS.Client.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface ITopLevelFunctionalGroupMenuProvider
    {
        IMenuInformation GetConfigureTopLevelFunctionalGroupMenu();

        IMenuInformation GetConfigureTopLevelFunctionalGroupMenuPerView(IView deviceView);

        IMenuInformation GetProcessVariableTopLevelFunctionalGroupMenu();

        IMenuInformation GetDiagnosticTopLevelFunctionalGroupMenu();
    }
}
