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
    /// GridOrientationResolver represents the logic that can resolve GridOrientation.
    /// </summary>
    /// <seealso cref="Velledex.CCS.Configuration.Common.AttributeResolver.AttributeResolver" />
    public class GridOrientationResolver : AttributeResolver
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GridOrientationResolver"/> class.
        /// </summary>
        /// <param name="eddService">The edd service.</param>
        /// <param name="errorHandlerLocator">The error handler locator.</param>
        /// <param name="logger">The logger.</param>
        public GridOrientationResolver(IEddService eddService, IAttributeValueErrorHandlerLocator errorHandlerLocator, ILogger logger) : base(eddService, errorHandlerLocator, logger)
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
            // The identifier is not used to make the decision, but a null identifier is still
            // rejected.
            if (ddAttributeAccessIdentifier == null)
            {
                throw new ArgumentNullException(nameof(ddAttributeAccessIdentifier));
            }

            return attributeName == AttributeNameEnum.Orientation;
        }

        /// <summary>
        /// Gets the attributes.
        /// </summary>
        /// <param name="attributesSpecifier">The attributes specifier.</param>
        /// <param name="context">The context.</param>
        /// <returns>
        /// Returns the grid orientation if success, otherwise default
        /// </returns>
        /// <exception cref="ArgumentNullException">This will be thrown when <paramref name="attributesSpecifier"/> is null.</exception>
        public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            if (attributesSpecifier == null)
            {
                throw new ArgumentNullException(nameof(attributesSpecifier));
            }
            try
            {
                // Single() requires the service to return exactly one result and throws
                // InvalidOperationException for none or several.
                var att = this.EddService.GetAttributes(attributesSpecifier).Single();
                // A failed lookup or a null value is replaced by a successful Vertical result, so
                // callers never see the failure status. The attribute name is taken from the
                // service result, not from the specifier.
                var result = att.Status.IsSuccessful && (att.Value != null) ? att : new AttributeResult(new ConfigurationStatus(), OrientationEnum.Vertical, att.AttributeName);
                return new List<AttributeResult> { result };
            }
            catch (ObjectDisposedException)
            {
                var attrResult = new AttributeResult(new ConfigurationStatus(StatusCodes.CommonStatus.ObjectDisposed), null, AttributeNameEnum.Orientation);
                return new List<AttributeResult> { attrResult };
            }

        }
    }
}
