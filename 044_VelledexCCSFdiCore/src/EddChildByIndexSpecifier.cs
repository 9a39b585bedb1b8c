using System;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// Child by index specifier
    /// </summary>
    public class EddChildByIndexSpecifier
    {
        /// <summary>
        /// The reference identifier of the parent
        /// </summary>
        public DdItemReferenceIdentifier DdItemReferenceIdentifier { get; private set; }
        /// <summary>
        /// The index
        /// </summary>
        public uint Index { get; private set; }
        /// <summary>
        /// The context
        /// </summary>
        public CallHandleContext Context { get; }

        /// <summary>
        /// Construct a new EddChildByIndexSpecifier
        /// </summary>
        public EddChildByIndexSpecifier(DdItemReferenceIdentifier ddItemReferenceIdentifier, uint index, CallHandleContext context)
        {
            // Only the parent is checked; any index value is accepted, including 0.
            if(ddItemReferenceIdentifier == null)
                throw new ArgumentNullException(nameof(ddItemReferenceIdentifier));

            DdItemReferenceIdentifier = ddItemReferenceIdentifier;
            // The index is not checked against the number of children here.
            Index = index;
            // The context may be null; it cannot change after construction.
            Context = context;
        }

        /// <summary>
        /// Construct a new EddChildByIndexSpecifier
        /// </summary>
        /// <param name="childByIndexSpecifier">The specifier</param>
        /// <param name="callHandle">The callHandle ID</param>
        public EddChildByIndexSpecifier(GetChildByIndexSpecifier childByIndexSpecifier, uint callHandle)
            : this(childByIndexSpecifier.DdItemReferenceIdentifier, childByIndexSpecifier.Index, new CallHandleContext(callHandle, childByIndexSpecifier.Context))
        {
        }
    }
}
