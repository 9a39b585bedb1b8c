/*
 * Supplies the CycleTime attribute by passing the request to EddService and filling in a default
 * where the service succeeds but gives no value. Device and DeviceModel items get 1000 as an
 * unsigned integer. Other item types keep the null value, and an informational entry is logged. An
 * ObjectDisposedException during the lookup becomes an ObjectDisposed status. GetAttributes wraps
 * its result in a one-element list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using CommonStatusCodes = Velledex.CCS.Common.Status.StatusCodes.CommonStatus;
using IDdAttributeAccessIdentifier = Velledex.CCS.Common.Data.ReferenceIdentifier.IDdAttributeAccessIdentifier;

/// <summary>
/// Class SingleAttributeResolver, handles CycleTime.
/// </summary>
public class SingleAttributeResolver : AttributeResolver
{
    #region Construction
    /// <summary>
    /// Initializes a new instance of the <see cref="SingleAttributeResolver"/> class.
    /// </summary>
    /// <param name="eddService">the EddService</param>
    /// <param name="attributeValueHandlingLocator">the attribute value handling locator</param>
    /// <param name="logger">the logger</param>
    public SingleAttributeResolver(IEddService eddService, IAttributeValueErrorHandlerLocator attributeValueHandlingLocator, ILogger logger) : base(eddService, attributeValueHandlingLocator, logger)
    {
    }
    #endregion

    /// <inheritdoc />
    public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
    {
        // Only the attribute name decides the answer, yet a null identifier still throws.
        if (ddAttributeAccessIdentifier is null)
        {
            throw new ArgumentNullException(nameof(ddAttributeAccessIdentifier));
        }

        return attributeName == AttributeNameEnum.CycleTime;
    }

    /// <inheritdoc />
    public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
    {
        if (attributesSpecifier is null)
        {
            throw new ArgumentNullException(nameof(attributesSpecifier));
        }

        #region Local Variables

        AttributeResult result = null;

        #endregion

        try
        {
            // Single throws unless the service returns exactly one result for the specifier.
            result = EddService.GetAttributes(attributesSpecifier).Single();

            // Failed statuses and non-null values pass through unchanged; only a successful null
            // gets special handling.
            if (result.Status.IsSuccessful && result.Value == null)
            {
                if (attributesSpecifier.DdItemReferenceIdentifier.ResolvedItemType == ItemTypeEnum.Device || attributesSpecifier.DdItemReferenceIdentifier.ResolvedItemType == ItemTypeEnum.DeviceModel)
                {
                    // The default is the uint 1000, and the attribute name of the service's result
                    // is kept.
                    result = new AttributeResult(new ConfigurationStatus(), 1000u, result.AttributeName);
                }
                else
                {
                    // For other item types, the successful null result is returned as is, and the
                    // entry is logged under the General and Configuration categories.
                    var logEntry = new LogEntry($"Type of [{attributesSpecifier.DdItemReferenceIdentifier.ResolvedItemType}] has defined a CycleTime which is not yet supported.", new List<string>() { "General", "Configuration" }, null, TraceEventType.Information);
                    Logger.Log(logEntry);
                }
            }
        }
        catch (ObjectDisposedException)
        {
            // Only ObjectDisposedException is caught; any other exception propagates. The
            // attribute name here is fixed to CycleTime.
            result = new AttributeResult(new ConfigurationStatus(CommonStatusCodes.ObjectDisposed), null, AttributeNameEnum.CycleTime);
        }

        return new List<AttributeResult> { result };
    }
}
