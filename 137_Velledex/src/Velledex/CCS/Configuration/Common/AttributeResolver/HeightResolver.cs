using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.Enumeration;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    /// <summary>
    /// HeightResolver represents the logic that can resolve Height.
    /// </summary>
    /// <seealso cref="Velledex.CCS.Configuration.Common.AttributeResolver.AttributeResolver" />
    public class HeightResolver : AttributeResolver
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HeightResolver" /> class.
        /// </summary>
        /// <param name="eddService">The edd service.</param>
        /// <param name="errorHandlerLocator">The error handler locator.</param>
        /// <param name="logger">The logger.</param>
        public HeightResolver(IEddService eddService, IAttributeValueErrorHandlerLocator errorHandlerLocator, ILogger logger) : base(eddService, errorHandlerLocator, logger)
        {
        }

        /// <summary>
        /// Determines whether this resolver can resolve the specified attribute
        /// considering information from the provided reference identifier
        /// </summary>
        /// <param name="ddAttributeAccessIdentifier">The DD attribute access identifier.</param>
        /// <param name="attributeName">Name of the attribute.</param>
        /// <returns>
        ///   <c>true</c> if this instance can resolve the specified attribute; otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="ArgumentNullException">This will be thrown when <paramref name="ddAttributeAccessIdentifier"/> is null.</exception>
        public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
        {
            if (ddAttributeAccessIdentifier == null)
            {
                throw new ArgumentNullException(nameof(ddAttributeAccessIdentifier));
            }

            return attributeName == AttributeNameEnum.Height;
        }

        /// <summary>
        /// Gets the attributes.
        /// </summary>
        /// <param name="attributesSpecifier">The attributes specifier.</param>
        /// <param name="context">The context.</param>
        /// <returns>
        /// Returns <see cref="HeightAndWidthEnum"/>
        /// </returns>
        /// <exception cref="ArgumentNullException">This will be thrown when <paramref name="attributesSpecifier"/> is null.</exception>
        public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            // This status is created before the null check. It becomes the successful status of
            // the fallback result.
            ConfigurationStatus status = new ConfigurationStatus();
            if (attributesSpecifier == null)
            {
                throw new ArgumentNullException(nameof(attributesSpecifier));
            }

            try
            {
                // Single() throws unless the service returns exactly one result.
                var att = this.EddService.GetAttributes(attributesSpecifier).Single();
                var result = att;

                // Either a failure or a null value triggers the default, so a failure status is
                // replaced by a successful result.
                if (!att.Status.IsSuccessful || att.Value == null)
                {
                    // Variables default to Infinite, and every other resolved item type defaults
                    // to Fixed. The identifier is read without a null check, so a null
                    // DdItemReferenceIdentifier throws NullReferenceException here.
                    result = new AttributeResult(status, attributesSpecifier.DdItemReferenceIdentifier.ResolvedItemType != ItemTypeEnum.Variable ? HeightAndWidthEnum.Fixed : HeightAndWidthEnum.Infinite, att.AttributeName);
                }

                return new List<AttributeResult> { result };
            }
            catch (ObjectDisposedException)
            {
                var attrResult = new AttributeResult(new ConfigurationStatus(StatusCodes.CommonStatus.ObjectDisposed), null, AttributeNameEnum.Height);
                return new List<AttributeResult> { attrResult };
            }
        }
    }
}
