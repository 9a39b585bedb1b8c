/*
 * Holds nothing but a CallContext, kept exactly as passed in, with no validation, as an
 * ISpecifier.
 */
using Velledex.CCS.Common.Contexts;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class DiscardChangesSpecifier : ISpecifier
    {
        public DiscardChangesSpecifier(CallContext context)
        {
            Context = context;
        }

        public CallContext Context { get; private set; }
    }
}
