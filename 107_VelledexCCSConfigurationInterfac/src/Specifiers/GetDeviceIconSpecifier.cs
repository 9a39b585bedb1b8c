/*
 * Wraps only the call context as the input of a device icon request.
 */
using Velledex.CCS.Common.Contexts;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class GetDeviceIconSpecifier : ISpecifier
    {
        public CallContext Context { get; private set; }

        public GetDeviceIconSpecifier(CallContext context)
        {
            Context = context;
        }
    }
}
