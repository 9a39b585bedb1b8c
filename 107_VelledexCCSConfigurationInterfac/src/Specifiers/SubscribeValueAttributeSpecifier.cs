/*
 * Describes a subscription to one value attribute of an item; the SubscribeSpecifier base
 * validates the shared subscription data, and the constructor wraps the attribute name in a
 * ValueAttributeSpecifier.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class SubscribeValueAttributeSpecifier : SubscribeSpecifier
    {
        public ValueAttributeSpecifier Attribute { get; private set; }
        public SubscribeValueAttributeSpecifier(SystemId id, DdItemReferenceIdentifier referenceIdentifier, WorkspaceHandle workspaceHandle , ValueAttributeNameEnum valueAttributeName, uint interval,
                                    IConfigurationPublishing publishCallback, object publishState, CallContext context)
            : base(id, referenceIdentifier, workspaceHandle, interval, publishCallback, publishState, context)
        {
          // The wrapper is built with the same call context passed to the base, and only after the
          // base's null checks succeed.
          Attribute = new ValueAttributeSpecifier(valueAttributeName, context);
        }
    }
}
