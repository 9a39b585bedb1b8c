/*
 * Base for resolvers of the Handling attribute. CanResolve accepts only Handling and rejects a
 * null identifier. The protected GetHandling fetches the single Handling result from the EDD
 * service and turns an ObjectDisposedException into an ObjectDisposed status result.
 */
using System;
using System.Linq;
using Velledex.CCS.Common.Data.Enumeration;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    public abstract class HandlingResolver : AttributeResolver
    {
        protected HandlingResolver(IEddService eddService, IAttributeValueErrorHandlerLocator errorHandlerLocator, ILogger logger) : base(eddService, errorHandlerLocator, logger)
        {
        }

        public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
        {
            // The identifier is checked only for null and never used further.
            if (ddAttributeAccessIdentifier == null)
            {
                throw new ArgumentNullException(nameof(ddAttributeAccessIdentifier));
            }

            return attributeName == AttributeNameEnum.Handling;
        }

        /// <summary>
        /// Gets the handling.
        /// </summary>
        /// <param name="attributesSpecifier">The attributes specifier.</param>
        /// <returns>The attribute result.</returns>
        /// <exception cref="System.ArgumentNullException">This will be thrown when<paramref name="attributesSpecifier"/> is null.</exception>
        protected AttributeResult GetHandling(EddAttributesSpecifier attributesSpecifier)
        {
            if (attributesSpecifier == null)
            {
                throw new ArgumentNullException(nameof(attributesSpecifier));
            }

            try
            {
                // Single throws InvalidOperationException when the service returns zero or several
                // results, and that exception is not caught here.
                return EddService.GetAttributes(attributesSpecifier).Single();
            }
            catch (ObjectDisposedException)
            {
                // The value is null and the name is always Handling. HandlingValueErrorHandler in
                // this document swaps in ReadWrite only for successful results, so it would leave
                // this result as it is.
                return new AttributeResult(new ConfigurationStatus(StatusCodes.CommonStatus.ObjectDisposed), null, AttributeNameEnum.Handling);
            }
        }
    }
}
