/*
 * Handles results for the Visibility attribute only, treating a successful result that carries no
 * value as true.
 */
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    public class VisibilityValueErrorHandler : IAttributeValueErrorHandler
    {
        public IEnumerable<AttributeNameEnum> AttributeNames { get ; private set; }

        public VisibilityValueErrorHandler()
        {
            AttributeNames = new List<AttributeNameEnum>(){ AttributeNameEnum.Visibility};
        }

        public AttributeResult ErrorHandleAttributeResult(AttributeResult attributeResult)
        {
            if(attributeResult == null)
                throw new ArgumentNullException("attributeResult");

            // A successful null value becomes true under a new ConfigurationStatus and keeps its
            // attribute name. Failed results, and results that have a value, are returned
            // unchanged. A null argument throws ArgumentNullException.
            if (attributeResult.Status.IsSuccessful && attributeResult.Value == null)
            {
                return new AttributeResult(new ConfigurationStatus(), true, attributeResult.AttributeName);
            }
            else
            {
                return attributeResult;
            }
        }
    }
}
