/*
 * Resolves the Width attribute of a device description item. CanResolve accepts only the Width
 * attribute name. GetAttributes asks the EDD service for exactly one result and passes it on
 * unchanged, except in two cases: a successful result with no value gets a default chosen by item
 * type, and an ObjectDisposedException becomes a connection-lost result.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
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
    /// <summary>
    /// To get width attributes
    /// </summary>
    public class WidthResolver : AttributeResolver
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="eddService">Interface for accessing edd attributes</param>
        /// <param name="errorHandlerLocator">Interface for accessing common attribute error handler.</param>
        /// <param name="logger">Interface to logging</param>
        public WidthResolver(IEddService eddService, IAttributeValueErrorHandlerLocator errorHandlerLocator, Velledex.CCS.Common.Logging.Interfaces.ILogger logger)
            : base(eddService, errorHandlerLocator, logger)
        {
        }

        /// <inheritdoc/>
        public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier,
                                        AttributeNameEnum attributeName)
        {
            // The identifier must be non-null even though the answer depends only on
            // attributeName.
            if (ddAttributeAccessIdentifier == null) { throw new ArgumentNullException(nameof(ddAttributeAccessIdentifier)); }
            
            // Every attribute name other than Width returns false.
            return attributeName == AttributeNameEnum.Width;
        }

        /// <inheritdoc/>
        public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            if (attributesSpecifier == null) { throw new ArgumentNullException(nameof(attributesSpecifier)); }

            ConfigurationStatus attrResultStatus;
            AttributeResult result;
            try
            {
                // Single throws if the service returns zero or several results. Only
                // ObjectDisposedException is caught below, so those other exceptions reach the
                // caller.
                result = EddService.GetAttributes(attributesSpecifier).Single();

                // Failed results keep their original status and value.
                if(result.Status.IsSuccessful)
                {
                    if(result.Value == null)
                    {
                        // The original status is replaced by a freshly constructed default status
                        // for the substituted value.
                        attrResultStatus = new ConfigurationStatus();

                        // A missing width gets a default that depends on the item type.
                        if (attributesSpecifier.DdItemReferenceIdentifier.ResolvedItemType == ItemTypeEnum.SELECT_LIST)
                        {
                            // For example, a select list with no width gets
                            // HeightAndWidthEnum.UNDEFINED.
                            result = new AttributeResult(attrResultStatus, HeightAndWidthEnum.UNDEFINED, result.AttributeName);
                        }
                        else
                        {
                            // Every other item type, including unresolved ones, gets
                            // HeightAndWidthEnum.WIDTH.
                            result = new AttributeResult(attrResultStatus, HeightAndWidthEnum.WIDTH, result.AttributeName);
                        }
                    }
                }
            }
            catch(ObjectDisposedException)
            {
                // When this exception occurs, we should send a common status 'Connection Lost' to the host. 
                result = new AttributeResult(new ConfigurationStatus(StatusCodes.CommonStatus.ConnectionLost), null, AttributeNameEnum.Width);
            }

            // The list always holds exactly one result, whether that result is the original, a
            // default, or connection-lost.
            return new List<AttributeResult>() { result };
        }
    }
}
