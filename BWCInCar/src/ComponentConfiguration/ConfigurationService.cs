/*
 * Builds the server connection configuration from four registry values and checks that all four
 * are present. GetACSServerConfiguration reads each value under the name of the Configuration
 * property it fills. A caller then passes the result to ValidateServerConfiguration, which rejects
 * it if any value is absent. The proxy check reads only the process environment and is independent
 * of the other two methods.
 */
using BWC.In.Car.ComponentConfiguration.Model;

namespace BWC.In.Car.ComponentConfiguration;

/// <summary>
/// Reads the ACS server configuration from the registry.
/// </summary>
public class ConfigurationService : IConfigurationService
{
    private readonly IRegistryService registryService;

    public ConfigurationService(IRegistryService registryService)
    {
        this.registryService = registryService;
    }

    /// <inheritdoc />
    public Configuration GetACSServerConfiguration()
    {
        // Each registry value name comes from nameof, so renaming a Configuration property changes
        // which registry value is read.
        return new Configuration
        {
            ExternalApiKey = registryService.GetRegistryGuid(nameof(Configuration.ExternalApiKey)),
            PortNumberBase = registryService.GetRegistryInt(nameof(Configuration.PortNumberBase)),
            ExternalApiPublicCertificatePath = registryService.GetRegistryString(nameof(Configuration.ExternalApiPublicCertificatePath)),
            ComponentCertPath = registryService.GetRegistryString(nameof(Configuration.ComponentCertPath))
        };
    }

    /// <inheritdoc />
    public bool ValidateServerConfiguration(Configuration configuration)
    {
        // A single missing value fails the whole check: a set key and port with an empty component
        // certificate path gives false.
        return configuration.ExternalApiKey.HasValue
            && configuration.PortNumberBase.HasValue
            && !string.IsNullOrEmpty(configuration.ExternalApiPublicCertificatePath)
            && !string.IsNullOrEmpty(configuration.ComponentCertPath);
    }

    /// <inheritdoc />
    public bool ProxyEnvironmentVariablesIsSet()
    {
        // Only these two variable names are checked, and either one being non-empty is enough.
        return !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("HTTP_PROXY"))
            || !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("HTTPS_PROXY"));
    }
}
