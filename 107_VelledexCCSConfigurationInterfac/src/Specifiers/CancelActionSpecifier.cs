/*
 * Pairs an ActionId with a CallContext as an immutable ISpecifier; the constructor's actionId
 * argument is exposed as RunningActionId and is stored without any check.
 */
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Contexts;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class CancelActionSpecifier : ISpecifier
    {
        public ActionId RunningActionId { get; private set; }

        public CallContext Context { get; private set; }
        
        public CancelActionSpecifier(ActionId actionId, CallContext context)
        {
            RunningActionId = actionId;
            Context = context;
        }
    }
}
