using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.Enumeration;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    /// <summary>
    /// Invalid Attribute Value Handler for Handling
    /// </summary>
    public class HandlingValueErrorHandler : IAttributeValueErrorHandler
    {
        /// <summary>
        /// Gets or sets the attribute names.
        /// </summary>
        /// <value>
        /// The attribute names.
        /// </value>
        public IEnumerable<AttributeNameEnum> AttributeNames { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="HandlingValueErrorHandler"/> class.
        /// </summary>
        public HandlingValueErrorHandler()
        {
            // This handler registers only for Handling.
            AttributeNames = new List<AttributeNameEnum>() { AttributeNameEnum.Handling };
        }

        /// <summary>
        /// Errors the handle attribute result.
        /// </summary>
        /// <param name="attributeResult">The attribute result.</param>
        /// <returns>returns attributeResult</returns>
        /// <exception cref="ArgumentNullException">attributeResult</exception>
        public AttributeResult ErrorHandleAttributeResult(AttributeResult attributeResult)
        {
            switch (attributeResult)
            {
                case null:
                    throw new ArgumentNullException(nameof(attributeResult));
                // Only a successful result with a null value is defaulted to ReadWrite. Failed
                // results pass through unchanged, even when their value is null.
                case AttributeResult attributeResultValue when attributeResultValue.Status.IsSuccessful && attributeResultValue.Value == null:
                    // The default result reuses the incoming attribute name and takes a new
                    // successful status.
                    return new AttributeResult(new ConfigurationStatus(), AttributeHandlingEnum.ReadWrite, attributeResult.AttributeName);
                default:
                    return attributeResult;
            }
        }
    }
}
