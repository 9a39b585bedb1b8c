using System;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// Specifiers for GetActionByName
    /// </summary>
    public class EddActionByNameSpecifier
    {
        /// <summary>
        /// The parent referenceIdentifier
        /// </summary>
        public ReferenceIdentifier ParentReferenceIdentifier { get; private set; }
        /// <summary>
        /// The name of the action
        /// </summary>
        public string ActionSymbolName { get; set; }
        /// <summary>
        /// The additional context
        /// </summary>
        public CallHandleContext Context { get; private set; }

        /// <summary>
        /// Construct a new GetActionByName specifier
        /// </summary>
        /// <param name="parentReferenceIdentifier">The parentReferenceId</param>
        /// <param name="actionSymbolName">The name</param>
        /// <param name="context">The context</param>
        public EddActionByNameSpecifier(ReferenceIdentifier parentReferenceIdentifier, string actionSymbolName, CallHandleContext context)
        {
            // The parent is required, so a null parent fails here rather than during the lookup.
            if (parentReferenceIdentifier == null)
                throw new ArgumentNullException(nameof(parentReferenceIdentifier));
            // An empty name is rejected along with null; whitespace-only names pass.
            if (string.IsNullOrEmpty(actionSymbolName))
                throw new ArgumentException(nameof(actionSymbolName));

            ParentReferenceIdentifier = parentReferenceIdentifier;
            // ActionSymbolName has a public setter, so the non-empty rule holds only at
            // construction.
            ActionSymbolName = actionSymbolName;
            // The context is not checked and may be null.
            Context = context;
        }

        /// <summary>
        /// Construct a new GetActionByName specifier
        /// </summary>
        public EddActionByNameSpecifier(GetActionByNameSpecifier actionByNameSpecifier, uint callHandle)
            : this(actionByNameSpecifier.ParentReferenceIdentifier, actionByNameSpecifier.ActionSymbolName, new CallHandleContext(callHandle, actionByNameSpecifier.Context))
        {

        }
    }
}
