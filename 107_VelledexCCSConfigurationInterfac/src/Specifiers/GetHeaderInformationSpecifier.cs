/*
 * Wraps only the call context as the input of a header information request.
 */
using Velledex.CCS.Common.Contexts;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class GetHeaderInformationSpecifier : ISpecifier
    {
        public CallContext Context { get; private set; }

        public GetHeaderInformationSpecifier(CallContext context)
        {
            Context = context;
        }
    }
}
