/*
 * Converts a scaling value from the wrapper's AxisScalingEnumerations into ScalingEnum through a
 * fixed table, and registers only for the Scaling attribute.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Attributes;
using System.Collections.Generic;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Attributes
{
    public class AxisScalingValueResolver : IAttributeValueResolver
    {
        public IEnumerable<AttributeNameEnum> AttributeNames { get; private set; }

        /// <summary>
        /// Only linear and logarithmic are mapped; any other wrapper value makes
        /// ResolveAttributeValue throw.
        /// </summary>
        private static readonly Dictionary<AxisScalingEnumerations, ScalingEnum> Scalings = new Dictionary<AxisScalingEnumerations, ScalingEnum>
        {
            { AxisScalingEnumerations.SCALE_LINEAR, ScalingEnum.Linear },
            { AxisScalingEnumerations.SCALE_LOGARITHMIC, ScalingEnum.Logarithmic },
        };

        public AxisScalingValueResolver()
        {
            AttributeNames = new List<AttributeNameEnum>() { AttributeNameEnum.Scaling };
        }

        public object ResolveAttributeValue(object eddWrapperAttributeValue)
        {
            // A null argument throws NullReferenceException here, and a boxed value that is
            // neither this enum nor its underlying integral type throws InvalidCastException.
            AxisScalingEnumerations wrapperValue = (AxisScalingEnumerations)eddWrapperAttributeValue;
            if (!Scalings.TryGetValue(wrapperValue, out var scale))
            {
                throw new KeyNotFoundException(string.Format("Scaling {0} not found", wrapperValue));
            }

            return scale;
        }
    }
}
