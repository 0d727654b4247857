/*
 * Replaces the display name of the startstoprecording action, superseding the name
 * ActionDescriptionRename gave it; if the row is missing, nothing is updated.
 */
using FluentMigrator;

namespace BWC.In.Car.Database.Migrations;

[Migration(202509030001)]
public class StartStopActionDescriptionRename : Migration
{
	public override void Up()
	{
		var description = "Start and stop recording on all vehicle cameras";
		Update.Table("Action").Set(new { ActionName = description })
			.Where(new { ActionId = "startstoprecording" });
	}

	public override void Down()
	{
	}
}
