using System;
using System.Collections.Generic;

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
	/// Default implementation of the IWritableAttributeResolver interface
	/// </summary>
	public abstract class WritableAttributeResolver : IWritableAttributeResolver
	{

	    #region Members

		/// <summary>
		/// Service used by derived resolvers to read EDD attributes and items.
		/// </summary>
		protected IEddService _eddService;

		/// <summary>
		/// Locator for the attribute value error handlers
		/// </summary>
		protected IAttributeValueErrorHandlerLocator _errorHandlerLocator;

		/// <summary>
		/// Logger shared by derived resolvers.
		/// </summary>
		protected ILogger _logger;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="WritableAttributeResolver"/> class.
        /// </summary>
        /// <param name="eddService">The edd service.</param>
        /// <param name="errorHandlerLocator">The attribute value error handler locator.</param>
        /// <param name="logger">The logger.</param>
        protected WritableAttributeResolver(IEddService eddService,
                                            IAttributeValueErrorHandlerLocator errorHandlerLocator,
                                            ILogger logger)
        {
            // The arguments are stored without null checks, so a null shows up only when a derived
            // resolver uses it.
            _eddService = eddService;
            _errorHandlerLocator = errorHandlerLocator;
            _logger = logger;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Determines if the current instance of this interface type can resolve
        /// orphan attributes.
        /// </summary>
        /// <returns>A value indicating whether or not this interface can resolve orphan attributes.</returns>
        public Boolean CanResolveOrphanAttribute()
        {
            // No writable resolver handles orphan attributes; it is not virtual, so derived
            // classes cannot change this.
            return false;
        }

        /// <summary>
        /// Determines whether this instance can resolve the specified attribute name.
        /// </summary>
        /// <param name="ddAttributeAccessIdentifier">The attribute reference identifier.</param>
        /// <param name="attributeName">Name of the attribute.</param>
        /// <returns>A value indicating whether this instance can resolve the specified attribute name.</returns>
        public abstract Boolean CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName);

        /// <summary>
        /// Sets the attribute.
        /// </summary>
        /// <param name="attributeSpecifier">The attribute specifier.</param>
        /// <param name="context">The context.</param>
        /// <returns>A SetAttributeResult object denoting the status of the setting attribute</returns>
        public abstract SetAttributeResult SetAttribute(SetAttributeSpecifier attributeSpecifier, CallHandleContext context);

        /// <summary>
        /// Gets the specified attributes.
        /// </summary>
        /// <param name="attributesSpecifier">The attributes specifier.</param>
        /// <param name="context">The context.</param>
        /// <returns>The attribute result</returns>
        public abstract IEnumerable<AttributeResult>
            GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context);

        #endregion
    }
}
