/*
 * Reports back the outcome of a builtin's UI interaction as a completion state plus a value
 * argument.
 */
using Velledex.CCS.Configuration.EddWrapper.Interop;

namespace Velledex.CCS.Configuration.EddWrapperXP.Common.Interfaces.EddWrapper
{
    /// <summary>
    ///     CCS HOST Implements the interface
    /// </summary>
    public interface IWrapperBuiltinUIResponseCallback
    {
        void BuiltinAcknowledgement(WrapperBuiltinCompletionState state, WrapperValueArgument WrapperBuiltinData);
    }
}
