/*
 * Builds a Battery snapshot from a newly constructed BatteryExtended, so it reports whatever
 * values that constructor fills in.
 */
using ImxBatteryExtended = Velledex.CdbServices.CdbHrdwInterfaces.IImx.BatteryExtended;
using ImxBatteryInfo = Velledex.CdbServices.CdbHrdwInterfaces.IImx.IBatteryInfo;

namespace Velledex.CdbServices.CdbHrdwImplementation
{
    public class BatteryInfo : ImxBatteryInfo
    {
        public static Battery GetStatus()
        {
            ImxBatteryExtended status = new ImxBatteryExtended();
            return new Battery(status);
        }
    }
}
