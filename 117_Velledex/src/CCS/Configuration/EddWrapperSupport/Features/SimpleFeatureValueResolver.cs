using System.Collections.Generic;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Features;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Features
{
    /// <summary>
    /// Simple Feature Value Resolver
    /// </summary>
    public class SimpleFeatureValueResolver : IFeatureValueResolver
    {
        /// <summary>
        /// Lists every feature whose attribute value is returned unchanged by this resolver.
        /// </summary>
        public IEnumerable<FeatureType> FeatureTypes { get; private set; }
        /// <summary>
        /// Simple Feature Value Resolver
        /// </summary>
        public SimpleFeatureValueResolver()
        {
            // simple = pass through
            FeatureTypes = new List<FeatureType>
            {
                FeatureType.Description,       // wrapper: label
                FeatureType.Help,        // wrapper: help
                FeatureType.DecPoint,    // wrapper: dec point
                FeatureType.MaxValue,    // wrapper: max value
                FeatureType.MinValue,    // wrapper: min value
                FeatureType.EmphasisVar, // wrapper: display control emphasis
                FeatureType.Indent,      // wrapper: display control indent
                FeatureType.Separator,   // wrapper: display control separator
                FeatureType.XAxis,       // wrapper: display control x-axis label
                FeatureType.YAxisLabel,  // wrapper: display control y-axis label
                FeatureType.AppendChar,  // wrapper: display control append char
                FeatureType.Type,
                FeatureType.XUnit,       // wrapper: display control unit
                FeatureType.YUnit,       // wrapper: display control y-axis unit
                FeatureType.Result,
                FeatureType.MaxResultLength,
                FeatureType.CmdDataItemFlag,
                FeatureType.Format,   // wrapper: display format
                FeatureType.SymbolName,
                FeatureType.Index,
                FeatureType.Value,
                FeatureType.MenuQualifiers,
                FeatureType.MemberName,
                FeatureType.MemberId,
                FeatureType.ParameterName,
                FeatureType.CmdDataItemMask,
                FeatureType.CmdDataItemWidth
            };
        }
        /// <summary>
        /// Resolve Feature Value
        /// </summary>
        /// <param name="eddWrapperAttributeValue">Dd Wrapper Attribute value</param>
        /// <returns>Value</returns>
        public object ResolveFeatureValue(object eddWrapperAttributeValue)
        {
            // The value is returned as the same object, so null comes back as null. Callers that
            // cast the result, such as the command data item builder, depend on the wrapper having
            // supplied the expected type.
            return eddWrapperAttributeValue;
        }
    }
}
