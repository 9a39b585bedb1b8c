using Velledex.VELRANEX.Common.Data;
using Velledex.VELRANEX.Common.Logging.Interfaces;
using Velledex.VELRANEX.Common.Status;
using Velledex.VELRANEX.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.VELRANEX.Configuration.Interfaces.Results;
using Velledex.VELRANEX.Configuration.Interfaces.Specifiers;
using Velledex.VELRANEX.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.VELRANEX.Configuration.Common.AttributeResolver
{
    /// <summary>
    /// Resolves the AxisScaling attribute and returns exactly one result, even when the value is
    /// missing or the session is closed.
    /// </summary>
    public class AxisScalingResolver : AttributeResolver
    {
        public AxisScalingResolver(IEddService eddService, IAttributeValueErrorHandlerLocator errorHandlerLocator,
            ILogger logger)
            : base(eddService, errorHandlerLocator, logger)
        {
        }

        public override bool CanResolve(Velledex.VELRANEX.Common.Data.ReferenceIdentifier.IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
        {
            if (ddAttributeAccessIdentifier == null)
            {
                throw new ArgumentNullException(nameof(ddAttributeAccessIdentifier));
            }

            return attributeName == AttributeNameEnum.AxisScaling;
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
                // Single() throws unless the EDD service returns exactly one result for this
                // specifier.
                result = EddService.GetAttributes(attributesSpecifier).Single();
                // A successful read with no value falls back to the default ScalingEnum member, so
                // callers always get a value on success.
                if (result.Status.IsSuccessful && result.Value == null)
                {
                    result = 
                        new AttributeResult(new ConfigurationStatus(), default(ScalingEnum),
                            result.AttributeName);
                }
            }
            catch (ObjectDisposedException)
            {
                // A disposed session becomes an ObjectDisposed status result instead of an
                // exception.
                result = new AttributeResult(new ConfigurationStatus(StatusCodes.CommonStatus.ObjectDisposed), null,
                    AttributeNameEnum.AxisScaling);
            }

            return new List<AttributeResult>() { result };
        }
    }
}
