/*
 * Rounds a meter chart tick value to a precision that depends on the size of its whole part.
 * Values of 100 or more become integers, smaller fractional values keep two or three decimals, and
 * whole numbers pass through unchanged.
 */
using System.Diagnostics.CodeAnalysis;

namespace Velledex.DeviceUI.UidRenderer.View.Converters.Helpers
{
    /// <summary>
    /// This class does not inherit from converter 
    /// </summary>
    public sealed class MeterChartTickMarkHelper
    {
        [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1404:CodeAnalysisSuppressionMustHaveJustification", Justification = "Reviewed.")]
        public double FormatValue(double val)
        {
            double absVal = val < 0 ? val * -1 : val;
            var converttoInt = System.Math.Truncate(absVal);
            var decimalVal = absVal - converttoInt;
            // For example, 123.7 has a three-digit whole part, so N0 gives 124.
            if (converttoInt.ToString().Length >= 3)
            {
                return System.Convert.ToDouble(val.ToString("N0")); // only take integer so no decimals
            }
            else if (decimalVal.ToString().Length > 2)
            {
                // For example, -12.3456 has two whole digits and becomes -12.35, while 5.12345
                // becomes 5.123.
                if (converttoInt.ToString().Length > 1)
                {
                    return System.Convert.ToDouble(val.ToString("N2"));
                }
                else
                {
                    return System.Convert.ToDouble(val.ToString("N3"));
                }
            }
            else
            {
                // This branch is reached when the fraction prints as "0", which means whole
                // numbers below 100.
                return val;
            }
        }
    }
}
