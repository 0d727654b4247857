using BWC.In.Car.Common;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;

namespace BWC.In.Car.ComponentConfiguration;

/// <summary>
/// Interface for accessing registry keys and values
/// </summary>
public class RegistryService : IRegistryService
{
    private readonly ILogger logger;
    /// <summary>
    /// Create a registry service
    /// </summary>
    /// <param name="logger"></param>
    public RegistryService(ILogger<RegistryService> logger)
    {
        this.logger = logger;
    }

    /// <summary>
    /// Try to get registry keys with guid inside
    /// </summary>
    /// <param name="keyName"></param>
    /// <returns></returns>
    public Guid? GetRegistryGuid(string keyName)
    {
        if (TryGetGuid(keyName, StringConstants.RegistryProtectedAddress, out var guid))
        {
            return guid;
        }

        if (TryGetGuid(keyName, StringConstants.RegistryBaseAddress, out guid))
        {
            return guid;
        }
        logger.LogWarning("{keyName} is missing in Windows Registry.", keyName);
        return null;
    }
    private bool TryGetGuid(string keyName, string registryAddress, out Guid guid)
    {
        guid = Guid.Empty;

        var guidAsString = ReadRegistry(keyName, registryAddress);
        if (guidAsString != null && Guid.TryParse(guidAsString.ToString(), out var parsedGuid))
        {
            guid = parsedGuid;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Try to get registry keys with integer inside
    /// </summary>
    /// <param name="keyName"></param>
    /// <returns></returns>
    public int? GetRegistryInt(string keyName)
    {
        var effectiveValue = ReadRegistry(keyName);

        // Try parsing to an integer
        if (effectiveValue != null && int.TryParse(effectiveValue.ToString(), out var result))
        {
            return result;
        }

        logger.LogWarning("{keyName} is missing in Windows Registry.", keyName);
        return null;
    }

    /// <summary>
    /// Try to get registry keys with string inside
    /// </summary>
    /// <param name="keyName"></param>
    /// <returns></returns>
    public string GetRegistryString(string keyName)
    {
        var effectiveValue = ReadRegistry(keyName);

        if (effectiveValue != null)
        {
            return effectiveValue.ToString();
        }

        logger.LogWarning("{keyName} is missing Windows Registry.", keyName);
        return string.Empty;
    }

    /// <summary>
    /// Retrieves the value from Registry 
    /// </summary>
    /// <param name="keyName"></param>
    /// <param name="baseAddress"></param>
    /// <returns></returns>
    private object? ReadRegistry(string keyName, string baseAddress = StringConstants.RegistryBaseAddress)
    {
        try
        {
            using var key = Registry.LocalMachine.OpenSubKey(baseAddress);
            return key?.GetValue(keyName);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "ReadRegistry failed for key: {keyName}.", keyName);
            return null;
        }
    }
}
