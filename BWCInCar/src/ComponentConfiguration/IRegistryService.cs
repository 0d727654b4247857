/*
 * Reads registry values by key name as a nullable Guid, a string or a nullable int.
 */
using BWC.In.Car.Common;
using Microsoft.Win32;

namespace BWC.In.Car.ComponentConfiguration
{
    public interface IRegistryService
    {
        Guid? GetRegistryGuid(string keyName);
        string GetRegistryString(string keyName);
        int? GetRegistryInt(string keyName);
    }
}
