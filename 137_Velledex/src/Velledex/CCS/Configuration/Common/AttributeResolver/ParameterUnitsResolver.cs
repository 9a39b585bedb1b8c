/*
 * Resolves the Units attribute for variable items by asking the EDD service for the same item's
 * ConstantUnits and TimeScale. A time scale of seconds, minutes or hours produces time units
 * directly. Any other or missing time scale is passed to the inherited arithmetic-units logic
 * together with the fetched results. The inherited CreateMultipleResults call shapes the final
 * result. A disposed object yields one Units result with an InvalidHandle status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.Units;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Constants;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    public class ParameterUnitsResolver : UnitsResolver
    {
        public ParameterUnitsResolver(
            IEddService eddService, 
            IAttributeValueErrorHandlerLocator errorHandlerLocator,
            ILogger logger,
            IWorkspaceDirector workspaceDirector) 
            : base(eddService,errorHandlerLocator,logger,workspaceDirector)
        {
        }

        public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
        {
            // Only the last key element's item type matters; Last() throws
            // InvalidOperationException if the key has no elements.
            var lastKeyElementItemTypeIsParam = ddAttributeAccessIdentifier.AttributeAccessKey.KeyElements.Last().ItemType == ItemTypeEnum.Variable;
            return attributeName == AttributeNameEnum.Units && lastKeyElementItemTypeIsParam;
        }

        public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            try
            {
                //We need the constant and time units for parameters
                var attributeSpecifications = new List<AttributeSpecifier>
                {
                    new AttributeSpecifier(AttributeNameEnum.ConstantUnits),
                    new AttributeSpecifier(AttributeNameEnum.TimeScale)
                };

                // Same item as the request, but the requested attributes are replaced by these
                // two, because units are derived from them.
                var attributeResolutionSpecifier = new EddAttributesSpecifier(attributesSpecifier.DdItemReferenceIdentifier, attributeSpecifications, context);

                var eddServiceAttributeResults = EddService.GetAttributes(attributeResolutionSpecifier);

                var attributeResult = GetUnitsResult(attributesSpecifier, eddServiceAttributeResults, context);

                return CreateMultipleResults(attributesSpecifier, attributeResult);

            }
            catch (ObjectDisposedException)
            {
                // Only ObjectDisposedException is caught here; status exceptions from the
                // conversion below propagate to the caller.
                var attributeResult = new AttributeResult(new ConfigurationStatus(StatusCodes.CommonStatus.InvalidHandle), null, AttributeNameEnum.Units);
                return new List<AttributeResult>() { attributeResult };
            }
        }

        private AttributeResult GetUnitsResult(EddAttributesSpecifier attributesSpecifier, IEnumerable<AttributeResult> eddServiceAttributeResults, CallHandleContext context)
        {
            // Each service result goes through the inherited error handler, and the results are
            // materialized so that they can be searched more than once.
            var attributeResults = eddServiceAttributeResults.Select(HandleAttributeResultError).ToList();

            var timeScaleResult = FetchAttribute(attributeResults, AttributeNameEnum.TimeScale, true);

            switch (timeScaleResult.Value)
            {
                // The null check must come first because the cast below would throw a
                // NullReferenceException when unboxing a null value.
                case null:
                    return GetArithmeticUnits(attributesSpecifier, attributeResults, context);
            }

            var timeScale = (TimeScaleEnum) timeScaleResult.Value;
            // Only these three scales take the time path, so ConstantUnits is used only on the
            // arithmetic path, which receives the full result list.
            switch (timeScale)
            {
                case TimeScaleEnum.Seconds:
                case TimeScaleEnum.Minutes:
                case TimeScaleEnum.Hours:
                    return GetTimeVariableUnits(timeScaleResult.Value);
                default:
                    return GetArithmeticUnits(attributesSpecifier, attributeResults, context);
            }
        }

        /// <summary>
        /// Maps Seconds to Sec, Minutes to Min and Hours to Hrs.
        /// </summary>
        private AttributeResult GetTimeVariableUnits(object timeScale)
        {
            TimeValueEnum timeValue;
            var timeScaleEnumValue = (TimeScaleEnum)timeScale;

            switch (timeScaleEnumValue)
            {
                case TimeScaleEnum.Seconds:
                    timeValue = TimeValueEnum.Sec;
                    break;
                case TimeScaleEnum.Minutes:
                    timeValue = TimeValueEnum.Min;
                    break;
                case TimeScaleEnum.Hours:
                    timeValue = TimeValueEnum.Hrs;
                    break;
                default:
                    // GetUnitsResult passes only the three mapped scales, so this throw is reached
                    // only by a caller passing some other value.
                    throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidData), "Received unexpected value for Time Scale");
            }

            // Built with a default status and named Units, matching the attribute originally
            // requested.
            return new AttributeResult(new ConfigurationStatus(), new TimeValueUnits(timeValue), AttributeNameEnum.Units);
        }      
    }
}
