using System;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// Child by name specifier
    /// </summary>
    public class EddChildByNameSpecifier
    {
        /// <summary>
        /// The name of the child
        /// </summary>
        public string Name { get; private set; }
        
        /// <summary>
        /// The context
        /// </summary>
        public CallHandleContext Context { get; }
        /// <summary>
        /// The reference identifier of the parent
        /// </summary>
        public DdItemReferenceIdentifier DdItemReferenceIdentifier { get; private set; }

        /// <summary>
        /// Construct a new child by name specifier
        /// </summary>
        /// <param name="ddItemReferenceIdentifier">the parent ddIRI</param>
        /// <param name="name">the name</param>
        /// <param name="context">The context</param>
        public EddChildByNameSpecifier(DdItemReferenceIdentifier ddItemReferenceIdentifier, string name, CallHandleContext context)
        {
            // The parent is required, so a null parent fails here rather than during the lookup.
            if(ddItemReferenceIdentifier == null)
                throw new ArgumentNullException(nameof(ddItemReferenceIdentifier));
            // Null and empty names are rejected; whitespace-only names pass.
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException(nameof(name));

            DdItemReferenceIdentifier = ddItemReferenceIdentifier;
            Name = name;
            // The context is stored unchecked and may be null.
            Context = context;
        }

        /// <summary>
        /// Construct a new child by name specifier
        /// </summary>
        public EddChildByNameSpecifier(GetChildByNameSpecifier childByNameSpecifier, uint callHandle)
            : this(childByNameSpecifier.DdItemReferenceIdentifier, childByNameSpecifier.Name, new CallHandleContext(callHandle, childByNameSpecifier.Context))
        {

        }
    }
}
