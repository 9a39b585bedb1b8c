/*
 * Describes one feature: its type, an untyped value and whether defined.
 */
namespace Velledex.CCS.Fdi.Core
{
    public interface IFeature
    {
        FeatureType FeatureType { get; }
        object Value { get; }
        bool IsDefined { get; }
    }
}
