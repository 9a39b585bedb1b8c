/*
 * Describes a subscription tied to a moniker string under a parent reference; the
 * SubscribeSpecifier base validates and stores the shared subscription data, then the moniker is
 * checked and added.
 */
using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class SubscribeTranslateMonikerSpecifier : SubscribeSpecifier
    {
        public string Moniker { get; private set; }

        public SubscribeTranslateMonikerSpecifier(SystemId id, ReferenceIdentifier parentReferenceIdentifier, WorkspaceHandle workspaceHandle , string moniker, uint interval,
                                    IConfigurationPublishing publishCallback, object publishState, CallContext context)
            : base(id, parentReferenceIdentifier, workspaceHandle, interval, publishCallback, publishState, context)
        {
            // This runs after the base constructor, so a null parent reference or callback throws
            // first; an empty string is rejected here as well as null.
            if (string.IsNullOrEmpty(moniker))
            {
                throw new ArgumentException("moniker cannot be null.");
            }

            Moniker = moniker;
        }
    }
}
