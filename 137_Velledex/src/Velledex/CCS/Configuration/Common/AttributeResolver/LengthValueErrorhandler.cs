/*
 * Supplies a fallback for the Length attribute. A null result throws ArgumentNullException. A
 * successful result whose value is null is replaced with a new Length result holding 600000 and a
 * fresh status. Any other result, including a failed one, is returned as it is.
 */
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    public class LengthValueErrorHandler : IAttributeValueErrorHandler
    {
        public IEnumerable<AttributeNameEnum> AttributeNames { get; private set; }

        public LengthValueErrorHandler()
        {
            AttributeNames = new List<AttributeNameEnum>() { AttributeNameEnum.Length };
        }

        public AttributeResult ErrorHandleAttributeResult(AttributeResult attributeResult)
        {
            if (attributeResult == null)
            {
                throw new ArgumentNullException(nameof(attributeResult));
            }
            else if (attributeResult.Status.IsSuccessful && attributeResult.Value == null)
            {
                // The replacement keeps the original attribute name but not the original status
                // object.
                return new AttributeResult(new ConfigurationStatus(), 600000, attributeResult.AttributeName);
            }

            return attributeResult;
        }
    }
}
