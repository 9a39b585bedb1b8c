using System.Collections.Generic;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

namespace Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver
{
    /// <summary>
    /// Represent a error handler for a set of attributes.
    /// </summary>
    public interface IAttributeValueErrorHandler
    {
        /// <summary>
        /// Gets a collection of supported AttributeNameEnum.
        /// </summary>
        IEnumerable<AttributeNameEnum> AttributeNames { get; }

        /// <summary>
        /// Reacts to a AttributeResult which contains errors.
        /// </summary>
        /// <param name="attributeResult">The AttributeResult to react to, containing errors.</param>
        /// <returns>An AttributeResult from which any communication errors has been removed or handled.</returns>
        AttributeResult ErrorHandleAttributeResult(AttributeResult attributeResult);
    }
}
