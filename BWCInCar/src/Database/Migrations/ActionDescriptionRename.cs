/*
 * Rewrites the display names of existing action rows, keyed by ActionId, through Dapper on the
 * connection and transaction the migration runner supplies.
 */
using Dapper;
using FluentMigrator;

namespace BWC.In.Car.Database.Migrations;

[Migration(202503100001)]
public class ActionDescriptionRename : Migration
{
    /// <summary>
    /// An ActionId absent from the table updates zero rows without error; the startstoprecording
    /// name set here is replaced again by a later migration.
    /// </summary>
    private readonly Dictionary<string, string> updatedList = new()
    {
        { "startBodyWornCameras", "Start recording on body worn cameras" },
        { "startrecordingallcameras", "Start recording on all cameras" },
        { "startrecordingacscameras", "Start recording on vehicle cameras" },
        { "stoprecordingacscameras", "Stop recording on vehicle cameras" },
        { "stoprecordingacscamerasonignitionoff", "Stop recording on vehicle cameras when ignition is turned off." },
        { "shutdownpc", "Shut down PC" },
        { "restartpc", "Restart PC" },
        { "bookmarkallcameras", "Set bookmark on all cameras" },
        { "startstoprecording", "Start and stop recording on all cameras" },
        { "recordingled", "Turn on recording LED" },
        { "componentIsReady", "Turn on System is ready LED" }
    };

    public override void Up()
    {
		Execute.WithConnection((connection, transaction) =>
		{
			foreach((var actionId, var actionName) in updatedList)
			{
				// Passing the transaction keeps each UPDATE inside the transaction the runner
				// hands to this callback.
				connection.Execute(@"UPDATE Action SET ActionName = @ActionName WHERE ActionId = @ActionId"
				, new
				{
					ActionName = actionName,
					ActionId = actionId
				}, transaction);
			}
		});

	}

	public override void Down()
    {
    }
}
