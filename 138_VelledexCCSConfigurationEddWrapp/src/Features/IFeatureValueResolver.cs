/*
 * Converts a raw wrapper value into its workspace form, for the feature types the resolver lists.
 */
using Velledex.CCS.Fdi.Core;
using System.Collections.Generic;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Features
{
    public interface IFeatureValueResolver
    {
        IEnumerable<FeatureType> FeatureTypes { get; }

        object ResolveFeatureValue(object eddWrapperAttributeValue);
    }
}
