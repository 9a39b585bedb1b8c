/*
 * Carries only a CallContext, stored as given without a null check, as an ISpecifier.
 */
using Velledex.CCS.Common.Contexts;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class CommitChangesSpecifier : ISpecifier
    {
        public CommitChangesSpecifier(CallContext context)
        {
            Context = context;
        }

        public CallContext Context { get; private set; }
    }
}
