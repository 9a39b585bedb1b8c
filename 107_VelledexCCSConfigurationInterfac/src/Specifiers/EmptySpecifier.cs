/*
 * Unlike the other specifiers, builds its own CallContext by wrapping the given user context and
 * reason string in a new DefaultCallContext.
 */
using Velledex.CCS.Common.Contexts;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class EmptySpecifier : ISpecifier
    {
        public EmptySpecifier(IUserContext context, string reason)
        {
            Context = new DefaultCallContext(context, reason);
        }

        public CallContext Context { get; private set; }
    }
}
