using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

namespace Velledex.CCS.Configuration.Interfaces
{
    /// <summary>
    /// An interface to create a configuration object.
    /// </summary>
    public interface IConfigurationFactory
    {
        /// <summary>
        /// Create the configuration.
        /// </summary>
        /// <param name="configurationSpecifier"> The specifier containing all details needed to create and initialize the configuration.</param>
        CreateConfigurationResult CreateConfiguration(CreateConfigurationSpecifier configurationSpecifier);
    }
}
