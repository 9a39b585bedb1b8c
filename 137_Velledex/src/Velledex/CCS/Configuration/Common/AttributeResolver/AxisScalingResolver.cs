/*
 * Resolves only the Scaling attribute by passing the request straight to the EDD service and
 * returning its single result in a one-element list. A successful but empty value is replaced by
 * the default ScalingEnum. A disposed service is reported as an ObjectDisposed status instead of
 * an exception.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    public class AxisScalingResolver : AttributeResolver
    {
        public AxisScalingResolver(IEddService eddService, IAttributeValueErrorHandlerLocator errorHandlerLocator,
            ILogger logger)
            : base(eddService, errorHandlerLocator, logger)
        {
        }

        public override bool CanResolve(Velledex.CCS.Common.Data.ReferenceIdentifier.IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
        {
            if (ddAttributeAccessIdentifier == null)
            {
                throw new ArgumentNullException(nameof(ddAttributeAccessIdentifier));
            }

            return attributeName == AttributeNameEnum.Scaling;
        }

        public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            if (attributesSpecifier == null)
            {
                throw new ArgumentNullException(nameof(attributesSpecifier));
            }

            AttributeResult result;
            try
            {
                // Single throws unless exactly one result comes back; only ObjectDisposedException
                // is caught below, so any other exception reaches the caller.
                result = EddService.GetAttributes(attributesSpecifier).Single();
                // On success callers never see a null Scaling value: it becomes
                // default(ScalingEnum) with a new ConfigurationStatus, and the attribute name from
                // the service result is kept.
                if (result.Status.IsSuccessful && result.Value == null)
                {
                    result = 
                        new AttributeResult(new ConfigurationStatus(), default(ScalingEnum),
                            result.AttributeName);
                }
            }
            catch (ObjectDisposedException)
            {
                // The attribute name is fixed to Scaling here because there is no result to copy
                // it from.
                result = new AttributeResult(new ConfigurationStatus(StatusCodes.CommonStatus.ObjectDisposed), null,
                    AttributeNameEnum.Scaling);
            }

            return new List<AttributeResult>() { result };
        }
    }
}
