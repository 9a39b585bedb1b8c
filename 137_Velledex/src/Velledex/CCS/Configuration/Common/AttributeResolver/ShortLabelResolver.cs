/*
 * Answers requests for the Label attribute by reading the item's ShortLabel from EddService and
 * returning it under the Label name. The caller's attribute list is not used; only its item
 * reference and the call context carry over into the new request. The status and value come back
 * exactly as EddService gave them, and an ObjectDisposedException turns into an OperationCancelled
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    using AttributeResult = Configuration.Interfaces.Results.AttributeResult;

    public class ShortLabelResolver : AttributeResolver
    {
        public ShortLabelResolver(IEddService eddService, IAttributeValueErrorHandlerLocator errorHandlerLocator, ILogger logger)
            : base(eddService, errorHandlerLocator, logger)
        {
        }

        public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
        {
            // The access identifier is ignored; only a request for Label selects this resolver.
            return attributeName == AttributeNameEnum.Label;
        }

        public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            AttributeResult result;

            // The null check sits before the try, so an ArgumentNullException reaches the caller
            // unchanged.
            if (attributesSpecifier == null)
            {
                throw new ArgumentNullException(nameof(attributesSpecifier));
            }

            try
            {
                var labelAttributesSpecifier = new EddAttributesSpecifier(
                    attributesSpecifier.DdItemReferenceIdentifier,
                    new List<AttributeSpecifier> { new AttributeSpecifier(AttributeNameEnum.ShortLabel) },
                    context);

                // Single demands exactly one result. An empty or longer sequence throws
                // InvalidOperationException, which the catch below does not handle.
                var eddResult = EddService.GetAttributes(labelAttributesSpecifier).Single();
                // Only the name is changed from ShortLabel to Label. The status is copied without
                // passing through HandleAttributeResultError, so failures keep their original
                // status.
                result = new AttributeResult(eddResult.Status, eddResult.Value, AttributeNameEnum.Label);
            }
            catch (ObjectDisposedException)
            {
                result = new AttributeResult(
                    new ConfigurationStatus(StatusCodes.CommonStatus.OperationCancelled),
                    null,
                    AttributeNameEnum.Label);
            }

            // The result is always a one-element list, both on success and on cancellation.
            return new List<AttributeResult> { result };
        }
    }
}
