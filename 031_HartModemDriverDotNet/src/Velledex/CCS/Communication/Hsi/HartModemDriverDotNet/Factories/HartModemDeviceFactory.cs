using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces;

namespace Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Factories
{
    /// <summary>
    /// Creates the HART modem devices of this driver for callers outside it (the session class is internal).
    /// </summary>
    public class HartModemDeviceFactory
    {
        private readonly ILogger _logger;

        /// <param name="logger">The logger each device created here writes to.</param>
        public HartModemDeviceFactory(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// A new, not yet initialized modem session on the HART modem's kernel driver.
        /// </summary>
        public IHartModemDevice CreateHartModemDevice()
        {
            return new HartModemSession(_logger);
        }
    }
}
