/*
 * Describes a subscription to collection changes of an item, selected by an attribute keyword; the
 * shared subscription data goes through SubscribeSpecifier, which validates it before this
 * constructor body runs.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class SubscribeCollectionChangeSpecifier : SubscribeSpecifier
    {
        public AttributeKeyword AttributeKeyword { get; private set; }
        public SubscribeCollectionChangeSpecifier(SystemId id, DdItemReferenceIdentifier referenceIdentifier, WorkspaceHandle workspaceHandle, AttributeKeyword attributeKeyword, uint interval,
                                    IConfigurationPublishing publishCallback, object publishState, CallContext context)
            : base(id, referenceIdentifier, workspaceHandle, interval, publishCallback, publishState, context)
        {
            // The keyword is stored unchecked; only the base checks for a null reference
            // identifier and a null callback apply.
            AttributeKeyword = attributeKeyword;
        }
    }
}
