using System;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// Child by attribute specifier
    /// </summary>
    public class EddChildByAttributeKeywordSpecifier
    {
        /// <summary>
        /// The reference identifier of the parent
        /// </summary>
        public DdItemReferenceIdentifier DdItemReferenceIdentifier { get; private set; }
        /// <summary>
        /// The keyword
        /// </summary>
        public AttributeKeyword AttributeKeyword { get; private set; }
        /// <summary>
        /// The context
        /// </summary>
        public CallHandleContext Context { get; }

        /// <summary>
        /// Construct a new EddChildByAttributeKeywordSpecifier
        /// </summary>
        public EddChildByAttributeKeywordSpecifier(DdItemReferenceIdentifier ddItemReferenceIdentifier, AttributeKeyword attributeKeyword, CallHandleContext context)
        {
            // Only the parent is checked; the keyword and context are stored as given.
            if(ddItemReferenceIdentifier == null)
                throw new ArgumentNullException(nameof(ddItemReferenceIdentifier));

            DdItemReferenceIdentifier = ddItemReferenceIdentifier;
            // The keyword is stored without any range check.
            AttributeKeyword = attributeKeyword;
            // The context may be null; it is get-only and cannot change after construction.
            Context = context;
        }

        /// <summary>
        /// Construct a new EddChildByAttributeKeywordSpecifier
        /// </summary>
        /// <param name="getChildByAttributeKeywordSpecifier">The specifier</param>
        /// <param name="callHandle">The callHandle ID</param>
        public EddChildByAttributeKeywordSpecifier(GetChildByAttributeKeywordSpecifier getChildByAttributeKeywordSpecifier, uint callHandle)
            : this(getChildByAttributeKeywordSpecifier.DdItemReferenceIdentifier, getChildByAttributeKeywordSpecifier.AttributeKeyword, new CallHandleContext(callHandle, getChildByAttributeKeywordSpecifier.Context))
        {
        }
    }
}
