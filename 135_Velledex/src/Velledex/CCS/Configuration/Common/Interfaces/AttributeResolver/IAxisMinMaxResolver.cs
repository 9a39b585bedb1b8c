using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver
{
    /// <summary>
    /// The attribute resolver for the min/max limits of axes and collections, which the view
    /// min/max resolver asks for a chart's or graph's axes.
    /// </summary>
    public interface IAxisMinMaxResolver : IAttributeResolver
    {
    }
}
