/*
 * Two output status values by position: Auto is 0 and Manual is 1.
 */
namespace Velledex.CCS.Common.Data.BitEnumeration
{
    public enum BitOutputStatusEnum
    {
        Auto,
        Manual
    }
}
