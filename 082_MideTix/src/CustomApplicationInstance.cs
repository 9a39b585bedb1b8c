using Opc.Ua;
using Opc.Ua.Configuration;
using System.Threading.Tasks;

namespace MideTix
{
    /// <summary>
    /// A custom application instance that extends the ApplicationInstance class.
    /// </summary>
    public class CustomApplicationInstance : ApplicationInstance
    {
        /// <summary>
        /// Loads the application configuration from the file path given in the app config.
        /// </summary>
        /// <param name="silent">Whether the configuration is loaded silently.</param>
        /// <returns>The loaded application configuration.</returns>
        public new async Task<ApplicationConfiguration> LoadApplicationConfiguration(bool silent)
        {
            // The file path comes from the app config section named by ConfigSectionName, so that
            // section must exist before this runs.
            string filePath = ApplicationConfiguration.GetFilePathFromAppConfig(ConfigSectionName);

            // load the application configuration.
            ApplicationConfiguration configuration = await Opc.Ua.Configuration.ApplicationInstance
                .LoadAppConfig(silent, filePath, ApplicationType, ConfigurationType, true);

            // A null configuration is turned into a status exception so startup stops instead of
            // continuing without settings.
            if (configuration == null)
            {
                throw ServiceResultException.Create(StatusCodes.BadConfigurationError, "Could not load configuration file.");
            }

            // The custom validator replaces the default one before Update, so the security
            // configuration's stores are applied to it.
            configuration.CertificateValidator = new CustomCertificateValidator(configuration);
            await configuration.CertificateValidator.Update(configuration.SecurityConfiguration);

            // The fixed-up configuration is kept on the instance and returned, so callers and the
            // base class see the same object.
            m_applicationConfiguration = Opc.Ua.Configuration.ApplicationInstance.FixupAppConfig(configuration);
            return m_applicationConfiguration;
        }
    }
}
