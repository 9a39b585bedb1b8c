/*
 * Indexes a set of resolvers by the feature types each one declares and hands back the resolver
 * registered for a requested type.
 */
using System;
using System.Collections.Generic;

using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Features;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Features
{
    public class FeatureValueResolverLocator : IFeatureValueResolverLocator
    {
        private Dictionary<FeatureType, IFeatureValueResolver> Resolvers { get; set; }

        public FeatureValueResolverLocator( IEnumerable<IFeatureValueResolver> resolvers)
        {
            if ( resolvers == null )
            {
                throw new ArgumentNullException( nameof( resolvers ) );
            }

            // Each resolver is entered once per feature type it lists; Dictionary.Add throws
            // ArgumentException if two resolvers claim the same type, so construction fails
            // instead of silently picking one.
            this.Resolvers = new Dictionary<FeatureType, IFeatureValueResolver>();
            foreach ( IFeatureValueResolver resolver in resolvers )
            {
                foreach ( FeatureType featureType in resolver.FeatureTypes )
                {
                    this.Resolvers.Add(featureType, resolver);
                }
            }
        }

        /// <summary>
        /// Unregistered types raise KeyNotFoundException rather than returning null, so callers
        /// never receive a missing resolver.
        /// </summary>
        public IFeatureValueResolver GetFeatureValueResolver(FeatureType featureType)
        {
            IFeatureValueResolver result;
            if (!this.Resolvers.TryGetValue(featureType, out result))
            {
                throw new KeyNotFoundException(
                    $"Type {featureType} not found when locating the attribute value resolver.");
            }
            return result;
        }
    }
}
