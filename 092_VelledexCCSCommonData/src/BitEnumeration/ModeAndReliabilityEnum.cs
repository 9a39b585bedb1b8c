/*
 * Mode-and-reliability codes with fixed values 0, 1, 3, 4 and 5; no member takes 2.
 */
namespace Velledex.CCS.Common.Data.BitEnumeration
{
    public enum ModeAndReliabilityEnum
    {
        FDI_MR_AUTO_GOOD = 0,     //  0
        FDI_MR_AUTO_BAD = 1,      //  1
        FDI_MR_MANUAL_GOOD = 3,   //  3
        FDI_MR_MANUAL_BAD = 4,    //  4
        FDI_MR_UNUSED = 5,        //  5
    }
}
