using Velledex.DeviceScreens.Common.Interfaces;
using Framework.Logger;

namespace Velledex.DeviceScreens.Common
{
    /// <summary>
    /// Holds the Logger log IDs used by the DeviceScreens
    /// </summary>
    public class DeviceScreenLogs : ILogs
    {
        /// <summary>
        /// Gets the value for audit 
        /// </summary>
        public int Audit { get; private set; }

        /// <summary>
        /// Gets the value for error.
        /// </summary>
        public int Error { get; private set; }

        /// <summary>
        /// Gets the value for verbose.
        /// </summary>
        public int Verbose { get; private set; }

        /// <summary>
        /// Gets the value for performance.
        /// </summary>
        public int Performance { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceScreenLogs" /> class.
        /// </summary>
        public DeviceScreenLogs()
        {
            // Each call registers a separate log file under the logger's default directory and
            // keeps the ID it returns. Every new instance registers all four files again.
            this.Audit = Logger.AddLog(
                string.Format("{0}\\Uca.DeviceScreens.A.log", Logger.DefaultLogDir),
                false,
                50);
            // The error log passes 20 as its third argument while the other three pass 50; the
            // second argument is false for all four.
            this.Error = Logger.AddLog(
                string.Format("{0}\\Uca.DeviceScreens.E.log", Logger.DefaultLogDir),
                false,
                20);
            this.Verbose = Logger.AddLog(
                string.Format("{0}\\Uca.DeviceScreens.V.log", Logger.DefaultLogDir),
                false,
                50);
            this.Performance = Logger.AddLog(
                string.Format("{0}\\Uca.DeviceScreens.P.log", Logger.DefaultLogDir),
                false,
                50);
        }
    }
}
