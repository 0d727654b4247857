using BWC.In.Car.ComponentConfiguration.Model;

namespace BWC.In.Car.ComponentConfiguration
{
    public interface IConfigurationService
    {
        /// <summary>
        /// This function will return the ACS server configuration.
        /// </summary>
        Configuration GetACSServerConfiguration();

        /// <summary>
        /// This function will return true if the configuration is valid.
        /// </summary>
        bool ValidateServerConfiguration(Configuration configuration);

        bool ProxyEnvironmentVariablesIsSet();
    }
}
