/*
 * Carries one start or stop request for a block's background read task, with every value fixed at
 * construction.
 */
namespace Velledex.CdbServices.FfLib.Interfaces
{
    /// <summary>
    /// Starts or stops the stack's background watch of one function block's static revision.
    /// </summary>
    public class StartStopFunctionBlockBackgroundReadTaskScheduleSpecifier : DeviceSpecifierBase
    {
        /// <summary>
        /// RunBackgroundTask chooses start when true and stop when false; the read-on-change flag
        /// and the update rate in milliseconds are set in either case.
        /// </summary>
        public StartStopFunctionBlockBackgroundReadTaskScheduleSpecifier(string deviceId, byte blockNumber, bool runBackgroundTask,
            bool readBlockDataIfStaticRevChanged, uint taskUpdateRateInMilliSec) : base(deviceId)
        {
            BlockNumber = blockNumber;
            RunBackgroundTask = runBackgroundTask;
            ReadBlockDataIfStaticRevChanged = readBlockDataIfStaticRevChanged;
            TaskUpdateRateInMilliSec = taskUpdateRateInMilliSec;
        }

        public byte BlockNumber { get; }

        public bool RunBackgroundTask { get; }

        public bool ReadBlockDataIfStaticRevChanged { get; }

        public uint TaskUpdateRateInMilliSec { get; }
    }
}
