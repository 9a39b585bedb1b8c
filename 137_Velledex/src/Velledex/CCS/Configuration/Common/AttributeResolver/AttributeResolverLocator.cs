using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Fdi.Core;


namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    /// <summary>
    /// Picks resolvers for a request by handing the injected resolver set to the task distributer;
    /// it applies no selection logic of its own.
    /// </summary>
    public class AttributeResolverLocator : IAttributeResolverLocator
    {
        private readonly IEnumerable<IAttributeResolver> _attributeResolvers;
        private readonly IAttributeRetrievalTaskDistributer _attributeRetrievalTaskDistributer;

        /// <summary>
        /// Constructor for AttributeResolverLocator
        /// </summary>
        /// <param name="attributeResolvers"></param>
        /// <param name="attributeRetrievalTaskDistributer"></param>
        public AttributeResolverLocator(IEnumerable<IAttributeResolver> attributeResolvers, IAttributeRetrievalTaskDistributer attributeRetrievalTaskDistributer)
        {
            // Both dependencies are mandatory and checked once here, so the lookup methods can use
            // them without further null checks.
            _attributeResolvers = attributeResolvers ?? throw new ArgumentNullException(nameof(attributeResolvers));
            _attributeRetrievalTaskDistributer = attributeRetrievalTaskDistributer ?? throw new ArgumentNullException(nameof(attributeRetrievalTaskDistributer));
        }

        /// <summary>
        /// Retrieves a list of resolvers for a delegation.
        /// </summary>
        /// <param name="attributesSpecifier">
        /// The attribute specifier is a container class which holds the identifier and the
        /// list of attributes required for the item.
        /// </param>        
        /// <returns> List of attribute resolver containers. </returns>        
         
        public IEnumerable<AttributeResolverContainer> GetAttributeResolvers(EddAttributesSpecifier attributesSpecifier)
        {
            if (attributesSpecifier == null)
            {
                throw new ArgumentNullException(nameof(attributesSpecifier));
            }

            // Only identifiers that also implement IDdAttributeAccessIdentifier can be served; the
            // as-cast yields null for other reference kinds, and that null is then reported as an
            // argument error.
            IDdAttributeAccessIdentifier ddAttributeAccessIdentifier = attributesSpecifier.DdItemReferenceIdentifier as IDdAttributeAccessIdentifier;

            if (ddAttributeAccessIdentifier == null)
            {
                throw new ArgumentException("DdItemReferenceIdentifier in attributesSpecifier is not a IDdAttributeAccessIdentifier");
            }

            // The same resolver collection is passed on every call; deciding which resolvers take
            // which attributes is left entirely to AssignTask.
            return _attributeRetrievalTaskDistributer.AssignTask(ddAttributeAccessIdentifier, attributesSpecifier, _attributeResolvers);
        }

        /// <summary>
        /// Retrieves a list of resolvers for a delegation.
        /// </summary>
        /// <param name="attributesSpecifier">
        /// The attribute specifier is a container class which holds the identifier and the
        /// list of attributes required for the item.
        /// </param>        
        /// <returns> List of attribute resolver containers. </returns> 
        public IEnumerable<AttributeResolverContainer> GetAttributeResolver(EddAttributesSpecifier attributesSpecifier)
        {           
            if (attributesSpecifier == null)
            {
                throw new ArgumentNullException(nameof(attributesSpecifier));
            }

            IDdAttributeAccessIdentifier ddAttributeAccessIdentifier = attributesSpecifier.DdItemReferenceIdentifier as IDdAttributeAccessIdentifier;

            if (ddAttributeAccessIdentifier == null)
            {
                throw new ArgumentException("DdItemReferenceIdentifier in attributesSpecifier is not a IDdAttributeAccessIdentifier");
            }

            return _attributeRetrievalTaskDistributer.AssignTask(ddAttributeAccessIdentifier, attributesSpecifier, _attributeResolvers);
        }
    }
}
