/*
 * Normalises attribute results for a fixed set of attribute names. A result that reports success
 * but carries no value is rebuilt with a fresh success status, the same attribute name and a null
 * value. Every other result is handed back unchanged. The constructor fills the name list once and
 * nothing later replaces it, so a call cannot change the handler's state.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    /// <summary>
    /// Has no dependencies, so it can be constructed directly wherever an
    /// IAttributeValueErrorHandler is needed.
    /// </summary>
    public class BasicAttributeValueErrorHandler : IAttributeValueErrorHandler
    {
        /// <summary>
        /// Backing field for AttributeNames; only the constructor writes it, through the private
        /// setter.
        /// </summary>
        private IEnumerable<AttributeNameEnum> attributeNames;

        /// <summary>
        /// Exposes the attribute names the handler is built for; outside code can read the sequence
        /// but cannot assign a new one.
        /// </summary>
        public IEnumerable<AttributeNameEnum> AttributeNames
        {
            get => attributeNames;
            private set => attributeNames = value;
        }

        public BasicAttributeValueErrorHandler()
        {
            // Fixes the covered names at construction. This class only stores the entries, so
            // their order has no effect here, and BitEnumeratedItem is not among them.
            AttributeNames = new List<AttributeNameEnum>
                                 {
                                     AttributeNameEnum.ItemId,
                                     AttributeNameEnum.ClassKey,
                                     AttributeNameEnum.FormatKey,
                                     AttributeNameEnum.LabelKey,
                                     AttributeNameEnum.ConstantUnitKey,
                                     AttributeNameEnum.ReadTimeoutKey,
                                     AttributeNameEnum.WriteTimeoutKey,
                                     AttributeNameEnum.LowPercentRangeAndScalingKey,
                                     AttributeNameEnum.NumberOfSamplesKey,
                                     AttributeNameEnum.UpperBoundKey,
                                     AttributeNameEnum.VectorKey,
                                     AttributeNameEnum.ScanRateKey,
                                     AttributeNameEnum.PlotTypeKey,
                                     AttributeNameEnum.LowerBoundKey,
                                     AttributeNameEnum.PercentRangeUnitKey,
                                     AttributeNameEnum.ScalingFactorKey,
                                     AttributeNameEnum.OptionFilterKey,
                                     AttributeNameEnum.ItemsKey,
                                     AttributeNameEnum.IndicatorsKey,
                                     AttributeNameEnum.VerticalZoomKey,
                                     AttributeNameEnum.SourceOptionsKey,
                                     AttributeNameEnum.TimeFormatKey,
                                     AttributeNameEnum.DateFormatKey,
                                     AttributeNameEnum.TimeSetTypeKey,
                                     AttributeNameEnum.DateSetTypeKey,
                                     AttributeNameEnum.EmphasisedKey,
                                     AttributeNameEnum.DisplayValueKey,
                                     AttributeNameEnum.LiveMenuKey,
                                     AttributeNameEnum.TitleKey,
                                     AttributeNameEnum.MaxValueKey,
                                     AttributeNameEnum.InitialMinValueKey,
                                     AttributeNameEnum.InitialMaxValueKey,
                                     AttributeNameEnum.TimeScaleKey,
                                     AttributeNameEnum.AuditTrailFlagKey,
                                     AttributeNameEnum.CollectMinValueKey,
                                     AttributeNameEnum.CollectMaxValueKey,
                                     AttributeNameEnum.CollectAverageValueKey,
                                     AttributeNameEnum.CollectFirstValueKey
                                 };
        }

        /// <summary>
        /// Handles AttributeResult for error.
        /// </summary>
        /// <param name="attributeResult">
        /// The attribute result.
        /// </param>
        /// <returns>
        /// Returns the AttributeResult error handled.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// attributeResult cannot be null.
        /// </exception>
        public AttributeResult ErrorHandleAttributeResult(AttributeResult attributeResult)
        {
            // A null result cannot be inspected for status or value, so it is rejected up front
            // rather than failing later with a NullReferenceException.
            if (attributeResult == null)
            {
                throw new ArgumentNullException("attributeResult");
            }

            // Only success with a null value is rebuilt; a failed status with a null value, or any
            // non-null value, falls through and is returned as is.
            if (attributeResult.Status.IsSuccessful && attributeResult.Value == null)
            {
                // The new result keeps the attribute name but swaps the incoming status object for
                // a new ConfigurationStatus built from CommonStatus.Success, so any detail held by
                // the original success status is not passed on.
                return new AttributeResult(
                    new ConfigurationStatus(CommonStatus.Success),
                    null,
                    attributeResult.AttributeName);
            }

            // Returns the very instance that was passed in, not a copy.
            return attributeResult;
        }
    }
}
