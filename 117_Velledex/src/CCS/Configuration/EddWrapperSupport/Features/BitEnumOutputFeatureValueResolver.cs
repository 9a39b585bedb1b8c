/*
 * Splits a colon-separated string attribute into an int array for the bit output class feature,
 * the only type FeatureTypes lists.
 */
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Features;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Features
{
    public class BitEnumOutputFeatureValueResolver : IFeatureValueResolver
    {
        public IEnumerable<FeatureType> FeatureTypes { get; private set; }

        public BitEnumOutputFeatureValueResolver()
        {
            FeatureTypes = new List<FeatureType> { FeatureType.BitOutputClass };
        }

        /// <summary>
        /// Any non-string input, including null, yields null; "1:4:8" yields {1, 4, 8}.
        /// </summary>
        public object ResolveFeatureValue(object eddWrapperAttributeValue)
        {
            string[] values = null;

            if (eddWrapperAttributeValue is string value)
            {
                values = value.Split(new[] { ':' });
            }

            if (values == null)
            {
                return null;
            }

            var outputValues = new int[values.Count()];
            var i = 0;
            foreach (var valString in values)
            {
                // Convert.ToInt32 throws FormatException on any piece that is not an integer, so
                // one bad segment fails the whole value.
                outputValues[i] = System.Convert.ToInt32(valString);
                i++;
            }

            return outputValues;
        }
    }
}
