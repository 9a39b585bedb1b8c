using Velledex.CCS.Common.Data;

namespace Velledex.CCS.HsiServices.Interfaces
{
    /// <summary>
    /// Resolves HSI instance specifier from HSI Sid or Device Id
    /// </summary>
    public interface IHsiResolver
    {
        /// <summary>
        /// Resolves HSI instance specifier from a given HSI Sid.
        /// </summary>
        /// <param name="hsiSid">HSI SID</param>
        /// <returns>HSI instance specifier corresponding to the HSI SID</returns>
        HsiInstanceSpecifier FindHsi(HsiSid hsiSid);

        /// <summary>
        /// Finds a HSI instance specifier HSI instance corresponding to a given device
        /// </summary>
        /// <param name="device">device Id</param>
        /// <returns>HSI instance specifier or null if not found</returns>
        HsiInstanceSpecifier FindDeviceHsi(SystemId device);
    }
}
