/*
 * Resolves the Emphasis attribute by asking the EDD service for it and returning exactly one
 * result. CanResolve accepts only that attribute name. GetAttributes turns a successful but empty
 * answer into false, and a disposed service into an ObjectDisposed status instead of an exception.
 */
namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Velledex.CCS.Common.Data.ReferenceIdentifier;
    using Velledex.CCS.Common.Data.ValueData;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
    using Velledex.CCS.Configuration.Interfaces.Results;
    using Velledex.CCS.Configuration.Interfaces.Specifiers;
    using Velledex.CCS.Fdi.Core;

    public class EmphasisResolver : AttributeResolver
    {
        public EmphasisResolver(IEddService eddService, IAttributeValueErrorHandlerLocator errorHandlerLocator, ILogger logger) : base(eddService, errorHandlerLocator, logger)
        {
        }

        public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
        {
            // A null identifier is rejected even though only the attribute name decides the
            // answer.
            if (ddAttributeAccessIdentifier == null)
            {
                throw new ArgumentNullException(nameof(ddAttributeAccessIdentifier));
            }

            return attributeName == AttributeNameEnum.Emphasis;
        }

        public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            if (attributesSpecifier == null)
            {
                throw new ArgumentNullException(nameof(attributesSpecifier));
            }

            AttributeResult attributeResult;

            try
            {
                // Single throws unless the service returns exactly one result, and only
                // ObjectDisposedException is caught below, so that exception reaches the caller.
                attributeResult = EddService.GetAttributes(attributesSpecifier).Single();

                // A successful read with no value is reported as a fresh ConfigurationStatus with
                // the value false, keeping the service's attribute name.
                if (attributeResult.Status.IsSuccessful && attributeResult.Value == null)
                {
                    attributeResult = new AttributeResult(new ConfigurationStatus(), false, attributeResult.AttributeName);
                }
            }
            catch (ObjectDisposedException)
            {
                attributeResult = new AttributeResult(new ConfigurationStatus(StatusCodes.CommonStatus.ObjectDisposed), null, AttributeNameEnum.Emphasis);
            }

            return new List<AttributeResult>() { attributeResult };
        }
    }
}
