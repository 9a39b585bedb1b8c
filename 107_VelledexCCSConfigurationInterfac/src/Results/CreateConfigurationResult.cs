/*
 * Returns a Status alongside an IConfigurationManager; both are assigned by the constructor and
 * have private setters.
 */
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    public class CreateConfigurationResult
    {
        public Status Status { get; private set; }

        /// <summary>
        /// The constructor accepts a null manager without checking it, so callers should read
        /// Status before using this.
        /// </summary>
        public IConfigurationManager ConfigurationManager { get; private set; }

        public CreateConfigurationResult(Status status, IConfigurationManager configurationManager)
        {
            Status = status;
            ConfigurationManager = configurationManager;
        }
    }
}
