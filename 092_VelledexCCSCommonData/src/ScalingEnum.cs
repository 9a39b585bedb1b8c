/*
 * Scaling modes valued by position, from Linear at 0 to Undefined at 4.
 */
namespace Velledex.CCS.Common.Data
{
    public enum ScalingEnum
    {
        Linear,
        Logarithmic,
        On,
        Off,
        Undefined,
    }
}
