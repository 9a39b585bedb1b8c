using System.Runtime.InteropServices;

namespace Velledex.CdbServices.FfLib.Interfaces
{
    /// <summary>
    /// One block of a function block schedule. Laid out like the stack's schedule entry, so both
    /// have the same marshalled size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FbScheduleEntry
    {
        public FbScheduleEntry(byte blockNumber, uint blockStartTimeOffset, bool setBlockModeToAuto)
        {
            BlockNumber = blockNumber;
            BlockStartTimeOffset = blockStartTimeOffset;
            SetBlockModeToAuto = setBlockModeToAuto;
        }

        public byte BlockNumber;
        public uint BlockStartTimeOffset;
        public bool SetBlockModeToAuto;
    }
}
