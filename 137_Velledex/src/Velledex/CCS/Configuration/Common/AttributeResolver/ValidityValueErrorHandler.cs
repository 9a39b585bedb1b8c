namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    using System;
    using System.Collections.Generic;

    using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
    using Velledex.CCS.Configuration.Interfaces.Results;
    using Velledex.CCS.Configuration.Interfaces.Specifiers;
    using Velledex.CCS.Fdi.Core;

    /// <summary>
    ///     ErrorHandler for attribute:Validity without default value
    /// </summary>
    public class ValidityValueErrorHandler : IAttributeValueErrorHandler
    {
        /// <summary>
        ///     Gets the attribute name.
        /// </summary>
        /// <value>
        ///     The attribute name.
        /// </value>
        public IEnumerable<AttributeNameEnum> AttributeNames { get; private set; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ValidityValueErrorHandler"/> class.
        /// </summary>
        public ValidityValueErrorHandler()
        {
            // This handler applies only to VALIDITY.
            AttributeNames = new List<AttributeNameEnum>
            {
                AttributeNameEnum.Validity
            };
        }

        /// <summary>
        ///     Sets default value if EDD returns a successful result without a value.
        /// </summary>
        /// <param name="attributeResult">The attribute result.</param>
        /// <returns>
        ///     AttributeResult with error handled result.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">attributeResult</exception>
        public AttributeResult ErrorHandleAttributeResult(AttributeResult attributeResult)
        {
            if (attributeResult == null)
            {
                throw new ArgumentNullException(nameof(attributeResult));
            }

            // Failed results and results that already have a value pass through unchanged.
            if (!attributeResult.Status.IsSuccessful || attributeResult.Value != null)
            {
                return attributeResult;
            }

            // A successful VALIDITY with no value is reported as true, keeping the original
            // attribute name.
            return new AttributeResult(new ConfigurationStatus(), true, attributeResult.AttributeName);
        }
    }
}
