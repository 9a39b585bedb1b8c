/*
 * Exposes the end result, caller state and an action value that can be read, set or checked for an
 * asynchronous method run.
 */
using Velledex.CCS.Configuration.EddWrapper.Interop;

namespace Velledex.CCS.Configuration.EddWrapperXP.Common.Interfaces.EddWrapper
{
    public interface IWrapperMethodAsynchResult
    {
        object GetEndResult();
        object GetAsyncState();
        int HasActionValue();
        void SetActionValue(WrapperValueArgument pValue);
        WrapperValueArgument GetActionValue();
    }
}
