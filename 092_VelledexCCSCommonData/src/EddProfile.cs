/*
 * Device description protocol profiles; the first eight have fixed values 0 to 7.
 */
namespace Velledex.CCS.Common.Data
{
    public enum EddProfile
    {
        NoProfileSpecified = 0,
        Hart = 1,
        FoundationFieldbus = 2,
        Profibus = 3,
        Profinet = 4,
        Isa100 = 5,
        GenericProtocolExtension = 6,
        CommServer = 7,
        /// <summary>
        /// PA and the members after it have no explicit value, so they continue from CommServer: PA
        /// is 8 and FF_V512 is 14.
        /// </summary>
        PA,
        PNET_A,
        PNET_B,
        CC_LINK,
        AML,
        CYVOVAN,
        FF_V512,

        // Other spellings of the members above.
        FF = FoundationFieldbus,
    }
}
