/*
 * Builds a lookup from each attribute name to the resolver that claims it, then returns that
 * resolver on request. The constructor walks every resolver's AttributeNames once, so the map is
 * fixed after construction and GetAttributeValueResolver only reads it.
 */
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using System;
using System.Collections.Generic;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Attributes;
using JetBrains.Annotations;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Attributes
{
    public class AttributeValueResolverLocator : IAttributeValueResolverLocator
    {
        Dictionary<AttributeNameEnum, IAttributeValueResolver> Resolvers { get; set; }
        public AttributeValueResolverLocator([NotNull]IEnumerable<IAttributeValueResolver> resolvers)
        {
            if (resolvers == null)
            {
                throw new ArgumentNullException("resolvers");
            }

            Resolvers = new Dictionary<AttributeNameEnum, IAttributeValueResolver>();
            foreach (IAttributeValueResolver resolver in resolvers)
            {
                foreach (AttributeNameEnum attributeName in resolver.AttributeNames)
                {
                    // Dictionary.Add throws ArgumentException if two resolvers claim the same
                    // attribute name, so construction fails rather than one resolver silently
                    // replacing the other.
                    Resolvers.Add(attributeName, resolver);
                }
            }
        }

        public IAttributeValueResolver GetAttributeValueResolver(AttributeNameEnum attributeName)
        {
            // An unregistered name raises KeyNotFoundException instead of returning null, so
            // callers never have to check for a missing resolver.
            if (!Resolvers.TryGetValue(attributeName, out var resolver))
            {
                throw new KeyNotFoundException(string.Format("Type {0} not found when locating the " +
                                                             "attribute value resolver.", attributeName));
            }

            return resolver;
        }
    }
}
