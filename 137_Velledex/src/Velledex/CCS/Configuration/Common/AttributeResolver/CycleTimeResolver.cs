/*
 * Resolves the CycleTime attribute of an item by reading it from the EDD service, and fills in a
 * value when the service reports success but returns none. CanResolve claims only this attribute
 * name, and GetAttributes then does one lookup and returns a one-element list, even when the
 * service has been disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    public class CycleTimeResolver : AttributeResolver
    {
        public CycleTimeResolver(
            IEddService eddService,
            IAttributeValueErrorHandlerLocator errorHandlerLocator,
            ILogger logger)
            : base(eddService, errorHandlerLocator, logger)
        {
        }

        /// <summary>
        /// Throws on a null identifier before looking at the name, so a null identifier throws even
        /// when the name is CycleTime.
        /// </summary>
        public override bool CanResolve(
            IDdAttributeAccessIdentifier ddAttributeAccessIdentifier,
            AttributeNameEnum attributeName)
        {
            if (ddAttributeAccessIdentifier == null)
            {
                throw new ArgumentNullException(nameof(ddAttributeAccessIdentifier));
            }

            return (attributeName == AttributeNameEnum.CycleTime);
        }

        public override IEnumerable<AttributeResult> GetAttributes(
            EddAttributesSpecifier attributesSpecifier,
            CallHandleContext context)
        {
            if (attributesSpecifier == null)
            {
                throw new ArgumentNullException(nameof(attributesSpecifier));
            }

            AttributeResult result;

            try
            {
                // Single throws if the service returns zero or several results, so the specifier
                // must request exactly one attribute.
                result = EddService.GetAttributes(attributesSpecifier).Single();

                // A successful read with no value gets a default instead of null: 0 for every item
                // type except charts, which get 1000. A failed status passes through unchanged.
                if (result.Status.IsSuccessful && result.Value == null)
                {
                    ConfigurationStatus status = new ConfigurationStatus();

                    if (attributesSpecifier.DdItemReferenceIdentifier.ResolvedItemType != ItemTypeEnum.Chart)
                    {
                        result = new AttributeResult(status, 0U, result.AttributeName);
                    }
                    else
                    {
                        result = new AttributeResult(status, 1000U, result.AttributeName);
                    }
                }
            }
            catch (ObjectDisposedException)
            {
                // A disposed service is reported as a status rather than an exception, with a null
                // value and the CycleTime name set here because no result was obtained.
                result = new AttributeResult(
                    new ConfigurationStatus(StatusCodes.CommonStatus.ServiceIsDisposed),
                    null,
                    AttributeNameEnum.CycleTime);
            }

            return new List<AttributeResult>
            {
                result
            };
        }
    }
}
