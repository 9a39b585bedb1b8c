/*
 * Pairs a numeric call handle with a CallContext so both travel together through the call.
 */
using Velledex.CCS.Common.Contexts;

namespace Velledex.CCS.Fdi.Core
{
    public class CallHandleContext
    {
		public uint CallHandle { get; }
		public CallContext Context { get; }

		public CallHandleContext(uint callHandle, CallContext context)
		{
			CallHandle = callHandle;
			Context = context;
		}

		public override string ToString()
        {
			// For handle 7 this yields "7:" followed by the context's own text.
			return $"{CallHandle}:{Context}";
        }
	}
}
