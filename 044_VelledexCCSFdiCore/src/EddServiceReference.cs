using System.Collections.Generic;

namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// An item as the EDD service returns it: its identifier and the features the engine gave for it
    /// (name, label, help, value, ...), one per feature type.
    /// </summary>
    public class EddServiceReference
    {
        public EddServiceReference(EddServiceReferenceIdentifier eddServiceReferenceIdentifier, IDictionary<FeatureType, IFeature> features)
        {
            EddServiceReferenceIdentifier = eddServiceReferenceIdentifier;
            Features = features;
        }

        public EddServiceReferenceIdentifier EddServiceReferenceIdentifier { get; }

        public IDictionary<FeatureType, IFeature> Features { get; }

        /// <summary>
        /// Gives the item's feature of the given type; for a type the item does not carry, a feature that
        /// is not defined and has no value.
        /// </summary>
        public IFeature LookUpFeature(FeatureType featureType)
        {
            return Features.TryGetValue(featureType, out IFeature feature) ? feature : new UndefinedFeature(featureType);
        }
    }
}
