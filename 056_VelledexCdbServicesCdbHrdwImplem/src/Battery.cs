/*
 * Converts a raw power-status record into a read-only battery snapshot and maps its charge
 * percentage to a coarse level. The constructor copies and decodes every value once, and the
 * setters are private, so the object does not follow later changes to the record. GetLevel reads
 * only BatteryCharging and LifePercent.
 */
using System;
using ImxBattery = Velledex.CdbServices.CdbHrdwInterfaces.IImx.IBattery;
using ImxBatteryChemistry = Velledex.CdbServices.CdbHrdwInterfaces.IImx.BatteryChemistry;
using ImxBatteryExtended = Velledex.CdbServices.CdbHrdwInterfaces.IImx.BatteryExtended;
using ImxBatteryLevel = Velledex.CdbServices.CdbHrdwInterfaces.IImx.BatteryLevel;

namespace Velledex.CdbServices.CdbHrdwImplementation
{
    public class Battery : ImxBattery
    {
        public bool AcPower { get; private set; }

        public ImxBatteryChemistry Chemistry { get; private set; }

        public bool BatteryCharging { get; private set; }

        public bool BatteryCritical { get; private set; }

        public bool BatteryLow { get; private set; }

        public uint LifePercent { get; private set; }

        public uint LifeTime { get; private set; }

        public uint LifeTimeFull { get; private set; }

        public Battery(ImxBatteryExtended status)
        {
            // Only a status value of exactly 1 counts as AC power; any other value gives false.
            AcPower = (status.SystemPowerStatus.ACLineStatus == 1);

            // Each flag is a separate bit of BatteryFlag tested on its own, so several can be true
            // at once; any nonzero masked result becomes true.
            BatteryCharging = Convert.ToBoolean(status.SystemPowerStatus.BatteryFlag & 8);
            BatteryCritical = Convert.ToBoolean(status.SystemPowerStatus.BatteryFlag & 4);
            BatteryLow = Convert.ToBoolean(status.SystemPowerStatus.BatteryFlag & 2);
            // The cast does no range check, so a value with no matching member still converts.
            Chemistry = (ImxBatteryChemistry)status.SystemPowerStatus.BatteryChemistry;
            LifePercent = status.SystemPowerStatus.BatteryLifePercent;
            LifeTime = status.SystemPowerStatus.BatteryLifeTime;
            LifeTimeFull = status.SystemPowerStatus.BatteryFullLifeTime;
        }

        public ImxBatteryLevel GetLevel()
        {
            // Charging wins regardless of percentage. Bounds are strict: 91 gives Full, 90 gives
            // High, 11 gives Low, 10 gives Empty, and values above 100 still give Full.
            if (BatteryCharging)
                return ImxBatteryLevel.Charging;
            else if (LifePercent > 90)
                return ImxBatteryLevel.Full;
            else if (LifePercent > 70)
                return ImxBatteryLevel.High;
            else if (LifePercent > 50)
                return ImxBatteryLevel.MediumHigh;
            else if (LifePercent > 30)
                return ImxBatteryLevel.MediumLow;
            else if (LifePercent > 10)
                return ImxBatteryLevel.Low;
            else
                return ImxBatteryLevel.Empty;
        }
    }
}
