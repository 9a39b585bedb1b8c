/*
 * Holds the outcome of an asynchronous wrapper method call. The end result and the caller's state
 * are fixed at construction, and an optional action value can be replaced later through
 * SetActionValue. HasActionValue reports whether an action value is present as an integer flag
 * rather than a bool.
 */
using Velledex.CCS.Configuration.EddWrapperXP.Common.Interfaces.EddWrapper;

namespace Velledex.CCS.Configuration.EddWrapper.Interop
{

    public class WrapperMethodAsyncResultClass
        : IWrapperMethodAsynchResult
        , WrapperMethodAsyncResult
    {
        private WrapperValueArgument ActionValue { get; set; }

        private object AsyncState { get; set; }

        private object EndResult { get; set; }

        internal WrapperMethodAsyncResultClass(WrapperValueArgument actionValue, object asyncState, object endResult)
        {
            ActionValue = actionValue;
            AsyncState = asyncState;
            EndResult = endResult;
        }

        public object GetEndResult()
        {
            return EndResult;
        }

        public object GetAsyncState()
        {
            return AsyncState;
        }

        public int HasActionValue()
        {
            // Returns 1 while an action value is set and 0 when it is null, for example after
            // SetActionValue(null).
            return ActionValue == null ? 0 : 1;
        }

        public void SetActionValue(WrapperValueArgument pValue)
        {
            ActionValue = pValue;
        }

        public WrapperValueArgument GetActionValue()
        {
            return ActionValue;
        }
    }
}
