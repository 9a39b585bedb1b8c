/*
 * Resolves the CycleTime attribute by reading it from the EDD service and then adjusting the
 * value. A failed read caused by a disposed service becomes an error result. A successful Chart
 * value below 1000 ms is raised to 1000 and logged, and a Chart with no value gets 1000. Other
 * items with no value get 0. Each call returns a single-element list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Common.AttributeResolver;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

public class CycleTimeAttributeResolver : AttributeResolver
{
    public CycleTimeAttributeResolver(IEddService eddService, IAttributeValueErrorHandlerLocator attributeValueErrorHandlerLocator, ILogger logger)
        : base(eddService, attributeValueErrorHandlerLocator, logger)
    {
    }

    public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
    {
        // A null identifier throws even though the decision below depends only on the attribute
        // name.
        if (ddAttributeAccessIdentifier == null)
        {
            throw new ArgumentNullException("ddAttributeAccessIdentifier");
        }

        return attributeName == AttributeNameEnum.CycleTime;
    }

    public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
    {
        AttributeResult attribute;
       
        if (attributesSpecifier == null)
        {
            throw new ArgumentNullException("attributesSpecifier");
        }

        try
        {
            // Single throws if the service returns zero results or more than one, so exactly one
            // CycleTime result is expected.
            attribute = EddService.GetAttributes(attributesSpecifier).Single();
        }
        catch (ObjectDisposedException)
        {
            // A disposed service is reported as an SdcError status with a null value instead of
            // being rethrown.
            attribute = new AttributeResult(new ConfigurationStatus(CommonStatus.SdcError), null, AttributeNameEnum.CycleTime);
            return new List<AttributeResult> { attribute };
        }

        // Convert.ToUInt32 throws on negative or non-numeric values. For example, a Chart value of
        // 250 passes this check, is logged, and is replaced by 1000, while 1500 is left unchanged.
        if (attribute.Status.IsSuccessful
            && attribute.Value != null
            && attributesSpecifier.DdItemReferenceIdentifier.ResolvedItemType == ItemTypeEnum.Chart
            && Convert.ToUInt32(attribute.Value) < 1000)
        {
            var logEntry = new LogEntry(
                string.Format("The Chart's CycleTime value is {0} ms. The CycleTime will be changed to {1} ms as defined in the Spec.", attribute.Value, 1000),
                new List<string> { "General", "Configuration" },
                null,
                System.Diagnostics.TraceEventType.Information);

            Logger.Log(logEntry);
            attribute = new AttributeResult(new ConfigurationStatus(), (uint)1000, attribute.AttributeName);
        }
        else if (attribute.Status.IsSuccessful
            && attribute.Value == null
            && attributesSpecifier.DdItemReferenceIdentifier.ResolvedItemType == ItemTypeEnum.Chart)
        {
            // A Chart with a successful read but no value gets the same 1000 ms value, without a
            // log entry.
            attribute = new AttributeResult(new ConfigurationStatus(), (uint)1000, attribute.AttributeName);
        }
        else if (attribute.Status.IsSuccessful && attribute.Value == null)
        {
            // Any item other than a Chart with no value defaults to 0.
            attribute = new AttributeResult(new ConfigurationStatus(CommonStatus.Success), (uint)0, attribute.AttributeName);
        }

        // Failed statuses and values that need no adjustment are returned exactly as the service
        // gave them.
        return new List<AttributeResult> { attribute };
    }
}
