using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using System;
using System.Collections.Generic;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    /// <summary>
    ///     This class is a HART specific attribute resolver to return the chart type
    /// </summary>
    public class ChartTypeResolver : AttributeResolver
    {
        /// <summary>
        ///     constructor for the chart type resolver
        /// </summary>
        /// <param name="eddService"> eddService</param>
        /// <param name="errorHandlerLocator">error handler locator</param>
        /// <param name="logger">logger to be used</param>
        public ChartTypeResolver(
            IEddService eddService,
            IAttributeValueErrorHandlerLocator errorHandlerLocator, ILogger logger)
            : base(eddService, errorHandlerLocator, logger)
        {
        }

        /// <summary>
        ///     This method canresolve chart type
        /// </summary>
        /// <param name="ddAttributeAccessIdentifier">Attribute access identifier of chart</param>
        /// <param name="attributeName">Attribute Name</param>
        /// <returns>Bool</returns>
        public override bool CanResolve(
            IDdAttributeAccessIdentifier ddAttributeAccessIdentifier,
            AttributeNameEnum attributeName)
        {
            // The identifier is only checked for null. Resolution depends only on the attribute
            // name.
            if (ddAttributeAccessIdentifier == null)
            {
                throw new ArgumentNullException(nameof(ddAttributeAccessIdentifier));
            }

            var canResolve = attributeName == AttributeNameEnum.ChartType;
            return canResolve;
        }

        /// <summary>
        ///     Gets the Chart type
        /// </summary>
        /// <param name="attributesSpecifier">attributeSpecifier of the slot</param>
        /// <param name="context">call Handle context</param>
        /// <returns>Attribute result for a slot</returns>
        public override IEnumerable<AttributeResult> GetAttributes(
            EddAttributesSpecifier attributesSpecifier,
            CallHandleContext context)
        {
            // Null input throws. Every other specifier falls through to the default branch.
            switch (attributesSpecifier)
            {
                case null:
                    throw new ArgumentNullException(nameof(attributesSpecifier));
                default:
                    AttributeResult attributeResult;

                    try
                    {
                        // Single throws unless exactly one result comes back. Only
                        // ObjectDisposedException is caught below.
                        attributeResult = System.Linq.Enumerable.Single(EddService.GetAttributes(attributesSpecifier));

                        // If the device returns no chart type, return the default chart type.
                        if (attributeResult.Status.IsSuccessful && attributeResult.Value == null)
                        {
                            // Coil is returned as the chart type, with a fresh default status, in
                            // place of the empty value.
                            attributeResult = new AttributeResult(new ConfigurationStatus(), ChartTypeEnum.Coil, attributeResult.AttributeName);
                        }
                    }
                    catch (ObjectDisposedException)
                    {
                        attributeResult = new AttributeResult(new ConfigurationStatus(StatusCodes.CommonStatus.ComponentUnAvailable), null, AttributeNameEnum.ChartType);
                    }
                    // A failed status from the service passes through unchanged with its original
                    // value.
                    return new List<AttributeResult> { attributeResult };
            }
        }
    }
}
