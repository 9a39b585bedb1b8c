using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using System.Collections.Generic;

namespace Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver
{
    /// <summary>
    /// attribute retrieval Task Distributer
    /// </summary>
    public interface IAttributeRetrievalTaskDistributer
    {
        /// <summary>
        /// Assign a list of AttributeResolverContainers which each of them includes the original
        /// AttributeResolver, EddAttributesSpecifier and AttributeAccessIdentifier
        /// </summary>
        /// <param name="attributeAccessIdentifier">includes item, attribute name, attribute index, attribute keyword and object type</param>
        /// <param name="attributesSpecifier">gives information needed to return attribute values that a build-in function needs</param>
        /// <param name="attributeResolvers">a collection of AttributeResolvers</param>
        /// <returns>a list of AttributeResolverContainers which each of them includes the original AttributeResolver, EddAttributesSpecifier and AttributeAccessIdentifier</returns>
        List<AttributeResolverContainer> AssignTask(IDdAttributeAccessIdentifier attributeAccessIdentifier, EddAttributesSpecifier attributesSpecifier, IEnumerable<IAttributeResolver> attributeResolvers);
    }
}
