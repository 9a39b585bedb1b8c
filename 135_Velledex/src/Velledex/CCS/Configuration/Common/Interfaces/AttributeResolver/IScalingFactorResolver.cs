namespace Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver
{
    /// <summary>
    /// Resolves an item's scaling factor attribute; the scaling value resolver reads the factor
    /// through it as an attribute resolver.
    /// </summary>
    public interface IScalingFactorResolver
    {
    }
}
