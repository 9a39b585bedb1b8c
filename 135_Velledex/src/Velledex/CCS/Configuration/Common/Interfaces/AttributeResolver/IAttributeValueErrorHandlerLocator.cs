using Velledex.CCS.Configuration.Interfaces.Specifiers;

namespace Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver
{
    /// <summary>
    /// Represents a locator, which is able to get a IAttributeValueErrorHandler for a given AttributeName.
    /// </summary>
    public interface IAttributeValueErrorHandlerLocator
    {
        /// <summary>
        /// Gets the IAttributeValueErrorHandler for a given AttributeName.
        /// </summary>
        /// <param name="attributeName">The AttributeName to get a IAttributeValueErrorHandler for.</param>
        /// <returns>A IAttributeValueErrorHandler which supports the given AttributeName.</returns>
        IAttributeValueErrorHandler GetAttributeValueErrorHandler(AttributeNameEnum attributeName);
    }
}
