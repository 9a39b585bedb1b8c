using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using CommonStatusCodes = Velledex.CCS.Common.Status.StatusCodes.CommonStatus;

/// <summary>
/// Class DefaultHandlingResolver which supplies a default Handling where none is defined.
/// A block of a read-only device gets read-only handling, everything else read/write handling.
/// </summary>
public class DefaultHandlingResolver : HandlingResolver
{
    #region Fields
    /// <summary>
    /// returns whether the device is read-only
    /// </summary>
    private readonly bool m_readOnly;
    #endregion

    #region Construction
    /// <summary>
    /// Initializes a new instance of the <see cref="DefaultHandlingResolver"/> class.
    /// </summary>
    /// <param name="eddService">the EddService</param>
    /// <param name="attributeValueHandlingLocator">the attribute value handling locator</param>
    /// <param name="logger">the logger</param>
    /// <param name="readOnly">whether the device is read-only</param>
    public DefaultHandlingResolver(IEddService eddService, IAttributeValueErrorHandlerLocator attributeValueHandlingLocator, ILogger logger, Boolean readOnly)
         : base(eddService, attributeValueHandlingLocator, logger)
    {
        m_readOnly = readOnly;
    }
    #endregion

    #region Overridden Members
    /// <inheritdoc />
    public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
    {
        #region Local Variables

        AttributeResult resultOfHandling;

        ConfigurationStatus statusOfResolveHandlingAttribute;

        #endregion

        if (attributesSpecifier is null)
        {
            throw new ArgumentNullException(nameof(attributesSpecifier));
        }

        //get the handling
        resultOfHandling = GetHandling(attributesSpecifier);
        // A default applies when the lookup succeeded without a value, or when the value itself is
        // the Unknown status code.
        if ((resultOfHandling.Status.IsSuccessful && resultOfHandling.Value == null) || (resultOfHandling.Value != null && (CommonStatusCodes)resultOfHandling.Value == CommonStatusCodes.Unknown))
        {
            // The default result carries a new configuration status even if the original lookup
            // reported something else.
            statusOfResolveHandlingAttribute = new ConfigurationStatus();

            // Read-only handling is given only to blocks of a read-only device; every other item
            // type stays read/write even on a read-only device.
            if ((m_readOnly) && (attributesSpecifier.DdItemReferenceIdentifier.ResolvedItemType == ItemTypeEnum.Block))
            {
                resultOfHandling = new AttributeResult(statusOfResolveHandlingAttribute, AttributeHandlingEnum.Read, resultOfHandling.AttributeName);
            }
            else
            {
                resultOfHandling = new AttributeResult(statusOfResolveHandlingAttribute, AttributeHandlingEnum.ReadWrite, resultOfHandling.AttributeName);
            }
        }

        // Returns a single result, either the defined handling or the supplied default.
        return new List<AttributeResult> { resultOfHandling };
    }

    #endregion
}
