/*
 * Describes a subscription to one named attribute of an item; the SubscribeSpecifier base
 * validates and stores the shared subscription data, and this type adds the attribute to watch.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class SubscribeAttributeSpecifier : SubscribeSpecifier
    {
        public AttributeNameEnum Attribute { get; private set; }

        public SubscribeAttributeSpecifier(SystemId id, DdItemReferenceIdentifier referenceIdentifier, WorkspaceHandle workspaceHandle , AttributeNameEnum attribute, uint interval,
                                            IConfigurationPublishing publishCallback, object publishState, CallContext context)
            : base(id, referenceIdentifier, workspaceHandle, interval, publishCallback, publishState, context)
        {
            // Set only after the base constructor's null checks pass, so a null reference
            // identifier or callback throws before this runs.
            Attribute = attribute;
        }
    }
}
