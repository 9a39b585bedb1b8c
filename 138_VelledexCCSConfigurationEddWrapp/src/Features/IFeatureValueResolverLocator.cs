/*
 * Finds the value resolver that converts values of a given feature type.
 */
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Features
{
    public interface IFeatureValueResolverLocator
    {
        IFeatureValueResolver GetFeatureValueResolver(FeatureType featureType);
    }
}
