namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// The answer to a look-up of a feature an item does not carry: not defined, no value.
    /// </summary>
    internal sealed class UndefinedFeature : IFeature
    {
        public UndefinedFeature(FeatureType featureType)
        {
            FeatureType = featureType;
        }

        public FeatureType FeatureType { get; }

        public object Value => null;

        public bool IsDefined => false;
    }
}
