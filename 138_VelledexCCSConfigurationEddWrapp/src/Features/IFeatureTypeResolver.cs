/*
 * Maps a wrapper feature type enumeration value onto the core library's feature type.
 */
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Features
{
    public interface IFeatureTypeResolver
    {
        FeatureType ResolveEddWrapperFeatureType(WrapperFeatureTypeEnum wrapperFeatureType);
    }
}
