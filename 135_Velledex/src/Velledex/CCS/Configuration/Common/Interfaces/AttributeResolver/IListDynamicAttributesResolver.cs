using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver
{
    /// <summary>
    /// Resolves the dynamic attributes of lists (maximum, minimum and element count), which the
    /// validity and visibility resolvers read too.
    /// </summary>
    public interface IListDynamicAttributesResolver : IAttributeResolver
    {
    }
}
