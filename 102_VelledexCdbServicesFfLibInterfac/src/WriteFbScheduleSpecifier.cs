/*
 * Holds one schedule write request; only the block count is derived, and every other value is
 * stored as given.
 */
using System.Collections.Generic;

namespace Velledex.CdbServices.FfLib.Interfaces
{
    /// <summary>
    /// Function block schedule for a device: macrocycle, automatic or given start offsets, and the blocks.
    /// </summary>
    public class WriteFbScheduleSpecifier : DeviceSpecifierBase
    {
        public WriteFbScheduleSpecifier(string deviceId, uint smMacrocycleDuration, bool autoSchedule,
            uint padBetweenBlocksWhenAutoSchedule, bool blockIndexingModeAbsolute, List<FbScheduleEntry> blockList) : base(deviceId)
        {
            SmMacrocycleDuration = smMacrocycleDuration;
            AutoSchedule = autoSchedule;
            PadBetweenBlocksWhenAutoSchedule = padBetweenBlocksWhenAutoSchedule;
            BlockIndexingModeAbsolute = blockIndexingModeAbsolute;
            // A null list becomes an empty one, so BlockList is never null and the count below can
            // be zero.
            BlockList = blockList ?? new List<FbScheduleEntry>();
            // The count is taken once and the byte cast keeps its low eight bits (300 entries give
            // 44); the property is settable and does not follow later changes to BlockList.
            NumOfBlockSchedules = (byte) BlockList.Count;
        }

        public uint SmMacrocycleDuration { get; }

        public bool AutoSchedule { get; }

        public uint PadBetweenBlocksWhenAutoSchedule { get; }

        public bool BlockIndexingModeAbsolute { get; }

        public byte NumOfBlockSchedules { get; set; }

        public List<FbScheduleEntry> BlockList { get; }
    }
}
