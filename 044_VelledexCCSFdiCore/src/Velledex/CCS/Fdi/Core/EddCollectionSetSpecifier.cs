// ReSharper disable once CheckNamespace
namespace Velledex.CCS.Fdi.Core
{
    using System;

    using Velledex.CCS.Common.Actions;
    using Velledex.CCS.Common.Data.ReferenceIdentifier;

    /// <summary>
    ///     Defines a EddCollectionSetSpecifier class.
    /// </summary>
    public class EddCollectionSetSpecifier
    {
        private ReferenceIdentifier parentReferenceIdentifier;

        /// <summary>
        ///     Gets the parent reference identifier.
        /// </summary>
        public ReferenceIdentifier ParentReferenceIdentifier
        {
            get
            {
                return this.parentReferenceIdentifier;
            }

            private set
            {
                this.parentReferenceIdentifier = value;
            }
        }

        /// <summary>
        ///     Gets the context that the Specifier will use when it executes.
        /// </summary>
        public CallHandleContext Context { get; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="EddCollectionSetSpecifier" /> class.
        /// </summary>
        /// <param name="parentReferenceIdentifier">
        ///     The parent reference identifier.
        /// </param>
        /// <param name="context">
        ///     The Action call context to use when specifier is called.
        /// </param>
        public EddCollectionSetSpecifier(ReferenceIdentifier parentReferenceIdentifier, CallHandleContext context)
        {
            // No null check is made here, unlike the parameter specifier; a null parent or context
            // is stored as given and only fails later where it is used.
            this.ParentReferenceIdentifier = parentReferenceIdentifier;
            
            // The context is fixed at construction because the property has no setter; callers
            // needing another context must create a new specifier.
            this.Context = context;
        }
    }
}
