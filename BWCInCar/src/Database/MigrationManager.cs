/*
 * Applies pending FluentMigrator migrations when called on the built host, logs the outcome and
 * returns the same host so startup calls can chain.
 */
using FluentMigrator.Runner;

namespace BWC.In.Car.Database
{
    public static class MigrationManager
	{
		public static IHost MigrateDatabase(this IHost host)
		{
			// The logger and the runner are resolved from a scope that is disposed once migration
			// ends.
			using (var scope = host.Services.CreateScope())
			{
				var logger = scope.ServiceProvider.GetRequiredService<ILogger<IHost>>();

				var runner = scope.ServiceProvider.GetRequiredService<IMigrationRunner>();
				try
				{
					runner.ListMigrations();
					runner.MigrateUp();
					logger.LogInformation("Successfully updated database.");

				}
				catch (Exception ex)
				{
					logger.LogError($"Database migration failed with error: {ex}");
					// Rethrown after logging so the caller sees the failure instead of continuing
					// as if migration had succeeded.
					throw;
				}
			}

			return host;
		}
	}
}
