using System;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// Specifiers for GetChildren
    /// </summary>
    public class EddChildrenSpecifier
    {
        /// <summary>
        /// The parent referenceIdentifier
        /// </summary>
        public DdItemReferenceIdentifier DdItemReferenceIdentifier { get; private set; }

        /// <summary>
        /// The additional context
        /// </summary>
        public CallHandleContext Context { get; }

        /// <summary>
        /// Construct a new GetChildren specifier
        /// </summary>
        /// <param name="ddItemReferenceIdentifier">The parentReferenceId</param>
        /// <param name="context">The context</param>
        public EddChildrenSpecifier(DdItemReferenceIdentifier ddItemReferenceIdentifier, CallHandleContext context)
        {
            // The parent is required; the context alone may be null.
            if (ddItemReferenceIdentifier == null)
                throw new ArgumentNullException(nameof(ddItemReferenceIdentifier));

            DdItemReferenceIdentifier = ddItemReferenceIdentifier;
            Context = context;
        }

        /// <summary>
        /// Construct a new GetChildren specifier
        /// </summary>
        public EddChildrenSpecifier(GetChildrenSpecifier getChildrenSpecifier, uint callHandle)
            : this(getChildrenSpecifier.DdItemReferenceIdentifier, new CallHandleContext(callHandle, getChildrenSpecifier.Context))
        {

        }
    }
}
