/*
 * Registers the database context, local storage and action repository as singletons, so each
 * resolves to one shared instance for the container's lifetime.
 */
using BWC.In.Car.Database;
using Microsoft.Extensions.DependencyInjection;

namespace BWC.In.Car.Common;

public static class ConfigureServices
{
    internal static void RegisterConfigSheetServices(this IServiceCollection serviceCollection)
    {
        serviceCollection.AddSingleton<DapperContext>();
        serviceCollection.AddSingleton<IStorageLocal, StorageLocal>();
        serviceCollection.AddSingleton<IActionRepository, ActionRepository>();
    }
}
