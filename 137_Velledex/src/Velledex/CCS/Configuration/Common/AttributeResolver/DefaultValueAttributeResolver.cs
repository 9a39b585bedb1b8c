/*
 * Supplies the DefaultValue attribute by delegating to an injected default-value resolver rather
 * than asking the EDD service, and packages the value as a successful result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    public class DefaultValueAttributeResolver : AttributeResolver
    {
        /// <summary>
        /// Computes the default value for an item addressed by id; set once in the constructor.
        /// </summary>
        private readonly IDefaultValueResolver _resolver;

        public DefaultValueAttributeResolver(
            IDefaultValueResolver resolver,
            IEddService eddService,
            IAttributeValueErrorHandlerLocator errorHandlerLocator,
            ILogger logger)
            : base(eddService, errorHandlerLocator, logger)
        {
            _resolver = resolver;
        }

        /// <summary>
        /// Decides on the attribute name alone; unlike the other two resolvers shown, it does not
        /// check the identifier for null.
        /// </summary>
        public override bool CanResolve(
            IDdAttributeAccessIdentifier ddAttributeAccessIdentifier,
            AttributeNameEnum attributeName)
        {
            if (attributeName == AttributeNameEnum.DefaultValue)
            {
                return true;
            }

            return false;
        }

        public override IEnumerable<AttributeResult> GetAttributes(
            EddAttributesSpecifier attributesSpecifier,
            CallHandleContext context)
        {
            // Only items addressed by an IdedValueItemReferenceIdentifier are supported; any other
            // identifier type, including a null one, throws ArgumentException.
            if (attributesSpecifier.DdItemReferenceIdentifier is IdedValueItemReferenceIdentifier)
            {
                var defaultValue = _resolver.GetDefaultValue(attributesSpecifier.DdItemReferenceIdentifier as IdedValueItemReferenceIdentifier, context);
                // The result takes the name of the first requested attribute, so First throws
                // InvalidOperationException if the specifier lists none; CreateMultipleResults
                // then receives both the specifier and this single result.
                AttributeResult result = new AttributeResult(new ConfigurationStatus(), defaultValue, attributesSpecifier.Attributes.First().AttributeName);

                return CreateMultipleResults(attributesSpecifier, result);
            }
            else
            {
                throw new ArgumentException("ReferenceIdentifier is not an IdedValueItemReferenceIdentifier");
            }
        }
    }
}
