/*
 * Supplies callback objects for unsolicited action requests, needing no call context.
 */
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

namespace Velledex.CCS.Fdi.Core
{
    public interface IActionRequestCallbackFactory
    {
        IActionRequestCallback CreateUnsolicitedActionRequestCallback();
    }
}
