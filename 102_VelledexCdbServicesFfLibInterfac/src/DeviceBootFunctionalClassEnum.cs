namespace Velledex.CdbServices.FfLib.Interfaces
{
    /// <summary>
    /// Members carry explicit values, so the numbers are fixed and zero means no class is assigned.
    /// </summary>
    public enum DeviceBootFunctionalClassEnum
    {
        NotAssigned = 0,
        FuncClassBasic = 1,
        FuncClassLinkMaster = 2,
        FuncClassBridger = 3,

        // Other spellings the callers use for the members above.
        Microcontroller = FuncClassBasic
    }
}
