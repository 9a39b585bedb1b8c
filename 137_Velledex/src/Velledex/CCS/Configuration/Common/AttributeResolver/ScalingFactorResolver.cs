/*
 * Resolves the ScalingFactor attribute for a device description item by fetching three attributes
 * in one EddService call and deciding which of them gives the answer. GetAttributes builds a
 * request for TimeScale, TimeValue and ScalingFactor and runs each result through the base error
 * handler. When the TimeScale value equals VariableTypeEnum.Visible, a fixed factor is picked from
 * the TimeValue's unit kind; otherwise the item's own ScalingFactor attribute is returned. An
 * ObjectDisposedException during the lookup becomes a single OperationCancelled result instead of
 * an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Constants;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    using AttributeResult = Configuration.Interfaces.Results.AttributeResult;

    public class ScalingFactorResolver : AttributeResolver, IScalingFactorResolver
    {
        public ScalingFactorResolver(IEddService eddService, IAttributeValueErrorHandlerLocator errorHandlerLocator, ILogger logger)
            : base(eddService, errorHandlerLocator, logger)
        {
        }

        /// <summary>
        /// The access identifier is ignored, so the attribute name alone decides whether this
        /// resolver is chosen.
        /// </summary>
        public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
        {
            return attributeName == AttributeNameEnum.ScalingFactor;
        }

        public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            AttributeResult result;
            try
            {
                EddAttributesSpecifier attributesSpecifierCore = MakeAttributeSpecifier(attributesSpecifier, context);
                // ToList materialises the error-handled results, so HandleAttributeResultError
                // runs once per result even though the list is searched up to two more times
                // below.
                var dataList = EddService.GetAttributes(attributesSpecifierCore).Select(HandleAttributeResultError).ToList();

                var timeScaleResult = FetchAttribute(dataList, AttributeNameEnum.TimeScale, false);
                // The TimeScale value is unboxed as VariableTypeEnum, and only the Visible value
                // switches the answer to one derived from TimeValue.
                if ((VariableTypeEnum)timeScaleResult.Value == VariableTypeEnum.Visible)
                {
                    var timeValueResult = FetchAttribute(dataList, AttributeNameEnum.TimeValue, true);

                    result = MakeTimeValueScalingFactor(timeValueResult);
                }
                else
                {
                    result = FetchAttribute(dataList, AttributeNameEnum.ScalingFactor, true);
                }
                // The caller's original specifier is passed here, not the three-attribute one
                // built above, together with the one chosen result.
                return CreateMultipleResults(attributesSpecifier, result);
            }
            catch (ObjectDisposedException)
            {
                // The cancelled result is always named ScalingFactor and always returned as a
                // one-element list, whatever the caller asked for.
                result = new AttributeResult(
                    new ConfigurationStatus(StatusCodes.CommonStatus.OperationCancelled),
                    null,
                    AttributeNameEnum.ScalingFactor);
                return new List<AttributeResult> { result };
            }
        }

        /// <summary>
        /// Only the caller's item reference is kept and its attribute list is replaced, so
        /// TimeScale, TimeValue and ScalingFactor are always requested together in one call, in
        /// that order.
        /// </summary>
        private EddAttributesSpecifier MakeAttributeSpecifier(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {            
            List<AttributeSpecifier> list = new List<AttributeSpecifier>();
            AttributeSpecifier timeScaleSpecifier = new AttributeSpecifier(AttributeNameEnum.TimeScale);
            AttributeSpecifier timeValueSpecifier = new AttributeSpecifier(AttributeNameEnum.TimeValue);
            AttributeSpecifier scalingFactorSpecifier = new AttributeSpecifier(AttributeNameEnum.ScalingFactor);

            list.Add(timeScaleSpecifier);
            list.Add(timeValueSpecifier);
            list.Add(scalingFactorSpecifier);
            return new EddAttributesSpecifier(attributesSpecifier.DdItemReferenceIdentifier, list, context);
        }

        /// <summary>
        /// Turns the TimeValue result's unit kind into a constant factor, returned under the
        /// ScalingFactor name.
        /// </summary>
        private AttributeResult MakeTimeValueScalingFactor(AttributeResult attributeResult)
        {
            TimeScaleEnum timeScale;
            object timeValueScalingFactorValue;
            ConfigurationStatus timeValueScalingFactorStatus;

            // A successful time value carries its unit kind whatever its status code; a failed
            // one (NotDefined, which FetchAttribute lets through) has none.
            if (attributeResult.Status.IsSuccessful)
            {
                timeScale = (TimeScaleEnum)attributeResult.Value;
            }
            else
            {
                timeScale = TimeScaleEnum.None;
            }

            // The status starts default-constructed, and only the None branch replaces it with OK,
            // so the three unit cases return this default status.
            timeValueScalingFactorStatus = new ConfigurationStatus();
            switch (timeScale)
            {
                // A failed TimeValue also lands here: for example, NotDefined gives timeScale
                // None, and the result is OK status with a null value.
                case TimeScaleEnum.None:
                    timeValueScalingFactorStatus = new ConfigurationStatus(StatusCodes.CommonStatus.OK);
                    timeValueScalingFactorValue = null;
                    break;
                case TimeScaleEnum.Seconds:
                    // Each constant is the one before divided by 60: 3.125e-05 / 60 =
                    // 5.208333e-07, and 5.208333e-07 / 60 = 8.680555e-09.
                    timeValueScalingFactorValue = 3.125e-05;
                    break;
                case TimeScaleEnum.Minutes:
                    timeValueScalingFactorValue = 5.208333333333334e-07;
                    break;
                case TimeScaleEnum.Hours:
                    timeValueScalingFactorValue = 8.680555555555555e-09;
                    break;
                default:
                    // Any other unit kind throws a StatusException; it leaves GetAttributes
                    // uncaught, since only ObjectDisposedException is handled there.
                    throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ErrorFromParser), "Time Scale is defined wrong.");
            }

            return new AttributeResult(timeValueScalingFactorStatus, timeValueScalingFactorValue, AttributeNameEnum.ScalingFactor);
        }
    }
}
