/*
 * Declares, as nested types of one static class, the shapes for reading the handheld's battery:
 * the raw power-status bytes and counters in SystemPowerStatusEx (wrapped in BatteryExtended), the
 * chemistry codes, and the IBattery view with its coarse BatteryLevel. The file holds declarations
 * only; no code here fills the struct or implements the interfaces.
 */
namespace Velledex.CdbServices.CdbHrdwInterfaces
{
    /// <summary>
    /// Battery of the handheld (i.MX board), in the shape of the system power status.
    /// </summary>
    public static class IImx
    {
        /// <summary>
        /// Backed by byte, the same width as the SystemPowerStatusEx.BatteryChemistry field, so a
        /// cast between the two keeps the number unchanged.
        /// </summary>
        public enum BatteryChemistry : byte
        {
            Unknown = 0,
            Alkaline = 1,
            NickelCadmium = 2,
            NickelMetalHydride = 3,
            LithiumIon = 4,
            LithiumPolymer = 5
        }

        /// <summary>
        /// Values run from 0 (Empty) to 5 (Full) in rising order. Charging is 6, so a comparison
        /// such as level &gt;= High also matches Charging, even though it is not a charge step.
        /// </summary>
        public enum BatteryLevel
        {
            Empty,
            Low,
            MediumLow,
            MediumHigh,
            High,
            Full,
            Charging
        }

        public struct SystemPowerStatusEx
        {
            public byte ACLineStatus;
            public byte BatteryFlag;
            public byte BatteryLifePercent;
            public byte BatteryChemistry;
            public uint BatteryLifeTime;
            public uint BatteryFullLifeTime;
        }

        public struct BatteryExtended
        {
            public SystemPowerStatusEx SystemPowerStatus;
        }

        public interface IBattery
        {
            bool AcPower { get; }
            BatteryChemistry Chemistry { get; }
            bool BatteryCharging { get; }
            bool BatteryCritical { get; }
            bool BatteryLow { get; }
            uint LifePercent { get; }
            uint LifeTime { get; }
            uint LifeTimeFull { get; }
            BatteryLevel GetLevel();
        }

        public interface IBatteryInfo
        {
        }
    }
}
