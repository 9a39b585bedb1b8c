/*
 * Translates a chart type reported by the wrapper into ChartTypeEnum through a fixed one-to-one
 * table, and answers only for the Type attribute.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Attributes;
using System.Collections.Generic;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Attributes
{
    public class ChartTypeValueResolver : IAttributeValueResolver
    {
        public IEnumerable<AttributeNameEnum> AttributeNames { get; private set; }

        /// <summary>
        /// Six wrapper chart types are mapped, each to one value; any other value makes
        /// ResolveAttributeValue throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<ChartType, ChartTypeEnum> ChartTypes = new Dictionary<ChartType, ChartTypeEnum>
        {
            { ChartType.ALGEBRAIC, ChartTypeEnum.Algebraic },
            { ChartType.CAM, ChartTypeEnum.Cam },
            { ChartType.CURVE, ChartTypeEnum.Curve },
            { ChartType.DEMAND, ChartTypeEnum.Demand },
            { ChartType.LOG_AXIS, ChartTypeEnum.LogAxis },
            { ChartType.SHEDDING, ChartTypeEnum.Shedding },
        };
        
        public ChartTypeValueResolver()
        {
            // Listing Type here is what makes the locator route Type attributes to this resolver;
            // a second resolver also claiming Type would make the locator's constructor throw.
            AttributeNames = new List<AttributeNameEnum>() { AttributeNameEnum.Type };
        }

        public object ResolveAttributeValue(object eddWrapperAttributeValue)
        {
            ChartType wrapperValue = (ChartType)eddWrapperAttributeValue;
            if (!ChartTypes.TryGetValue(wrapperValue, out var chartType))
            {
                throw new KeyNotFoundException(string.Format("ChartType {0} not found", wrapperValue));
            }

            // The enum is returned boxed as object to fit the shared resolver interface.
            return chartType;
        }
    }
}
