using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver
{
    /// <summary>
    /// Extends the IAttributeResolver interface.
    /// </summary>
    public interface IWritableAttributeResolver : IAttributeResolver
    {
        /// <summary>
        /// Sets the value of the given attribute.
        /// </summary>
        /// <param name="attributeSpecifier">A container object for an AttributeNameEnum and the corresponding attribute value.</param>
        /// <param name="context">A context object containing context data for the request.</param>
        /// <returns>A result which may contain an error if the set action failed.</returns>
        SetAttributeResult SetAttribute(SetAttributeSpecifier attributeSpecifier, CallHandleContext context);
    }
}
