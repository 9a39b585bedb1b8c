/*
 * Registers an unsolicited UI action callback synchronously, returning a Status directly instead
 * of using a Begin/End pair.
 */
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

namespace Velledex.CCS.InformationModel.Interfaces
{
    public interface IUnsolicitedUiActionManager
    {
        Velledex.CCS.Common.Status.Status RegisterUnsolicitedUiActionCallback(RegisterUnsolicitedUiActionCallbackSpecifier registerUnsolicitedUiActionCallbackSpecifier);
    }
}
