using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Constants;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using System;
using System.Collections.Generic;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    /// <summary>
    ///     This class is a HART specific attribute resolver to return the chart length
    /// </summary>
    public class ChartLengthResolver : AttributeResolver
    {
        private readonly IProtocol _protocol;
        /// <summary>
        /// Floor applied to chart lengths read from HART devices. A smaller numeric value is raised
        /// to this.
        /// </summary>
        private const int HartMinimumChartLength = 60000;

        /// <summary>
        ///     constructor for the chart length resolver
        /// </summary>
        /// <param name="eddService"> eddService</param>
        /// <param name="errorHandlerLocator">error handler locator</param>
        /// <param name="protocol">protocol of device.</param>
        /// <param name="logger">logger to be used</param>
        public ChartLengthResolver(
            IEddService eddService,
            IAttributeValueErrorHandlerLocator errorHandlerLocator,
            IProtocol protocol, 
            ILogger logger)
            : base(eddService, errorHandlerLocator, logger)
        {
            _protocol = protocol;
        }

        /// <summary>
        ///     This method can resolve chart length
        /// </summary>
        /// <param name="ddAttributeAccessIdentifier">Attribute access identifier of chart</param>
        /// <param name="attributeName">Attribute Name</param>
        /// <returns>Bool</returns>
        public override bool CanResolve(
            IDdAttributeAccessIdentifier ddAttributeAccessIdentifier,
            AttributeNameEnum attributeName)
        {
            // The identifier itself is not checked beyond null. Any chart access is accepted when
            // the attribute is Length.
            if (ddAttributeAccessIdentifier == null)
            {
                throw new ArgumentNullException(nameof(ddAttributeAccessIdentifier));
            }

            return attributeName == AttributeNameEnum.Length;
        }

        /// <summary>
        ///     Gets the Chart length
        /// </summary>
        /// <param name="attributesSpecifier">attributeSpecifier of the slot</param>
        /// <param name="context">call Handle context</param>
        /// <returns>Attribute result for a slot</returns>
        public override IEnumerable<AttributeResult> GetAttributes(
            EddAttributesSpecifier attributesSpecifier,
            CallHandleContext context)
        {
            if (attributesSpecifier == null)
            {
                throw new ArgumentNullException(nameof(attributesSpecifier));
            }

            AttributeResult attributeResult;
            var length = 0;

            try
            {
                // Single throws unless the service returns exactly one result for the specifier.
                attributeResult = System.Linq.Enumerable.Single(EddService.GetAttributes(attributesSpecifier));

                // A successful read with no value is replaced by a fixed length of 600000, under a
                // new default status.
                if (attributeResult.Status.IsSuccessful && attributeResult.Value == null)
                {
                    attributeResult = new AttributeResult(new ConfigurationStatus(), 600000, attributeResult.AttributeName);
                }
                else if (attributeResult.Status.IsSuccessful && _protocol is HartProtocol)
                {
                    // Set to a valid length that can be used.
                    if (int.TryParse(attributeResult.Value.ToString(), out length) && length < HartMinimumChartLength)
                    {
                        attributeResult = new AttributeResult(attributeResult.Status, HartMinimumChartLength, attributeResult.AttributeName);
                    }
                }
            }
            catch (ObjectDisposedException)
            {
                attributeResult = new AttributeResult(new ConfigurationStatus(StatusCodes.CommonStatus.ComponentUnAvailable), null, AttributeNameEnum.Length);
            }
            
            // The result is always a single element list, whichever path was taken.
            return new List<AttributeResult> { attributeResult };
        }
    }
}
