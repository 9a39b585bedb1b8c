using System;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    /// <summary>
    /// Binds the shared format resolution to EditFormat, so Float and Double defaults take the "f"
    /// form.
    /// </summary>
    public class EditFormatResolver : FormatAttributesResolver
    {
        #region Constructor

        /// <summary>
        /// Sets up an EditFormatResolver object for use
        /// </summary>
        /// <param name="eddService">FDI Edd Service to use to be used to resolve attributes</param>
        /// <param name="errorHandlerLocator">Error handler locator to get error handlers from</param>
        /// <param name="logger">Logger instance</param>
        /// <exception cref="ArgumentNullException">If locator is null</exception>
        public EditFormatResolver(IEddService eddService, IAttributeValueErrorHandlerLocator errorHandlerLocator, ILogger logger) : base(eddService, errorHandlerLocator, logger, AttributeNameEnum.EditFormat) { }

        #endregion

        #region Methods

        /// <inheritdoc />
        public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
        {
            // Only EditFormat requests are claimed, whatever the access identifier refers to.
            return attributeName == AttributeNameEnum.EditFormat;
        }

        /// <inheritdoc />
        protected override string GetUndefinedFormat(VariableTypeEnum variableType, AttributeNameEnum attributeName)
        {
            // Time value types get "x" as their edit default; every other type falls back to the
            // shared per-type defaults.
            switch (variableType)
            {
                case VariableTypeEnum.TimeValue:
                case VariableTypeEnum.TimeValueWithSeconds:
                    return "x";
                default:
                    return base.GetUndefinedFormat(variableType, attributeName);
            }
        }

        #endregion
    }
}
