/*
 * Describes a subscription keyed only by a system id, with no item reference or workspace handle;
 * SubscribeNonDdSpecifier checks the callback and stores the rest, then the id is added.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Subscription.Interfaces;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class SubscribeModifiedVarListSpecifier : SubscribeNonDdSpecifier
    {
        public SystemId Id { get; private set; }

        public SubscribeModifiedVarListSpecifier(SystemId id, uint interval, IConfigurationPublishing publishCallback, object publishState, CallContext context)
            : base(interval, publishCallback, publishState, context)
        {
            Id = id;
        }
    }
}
