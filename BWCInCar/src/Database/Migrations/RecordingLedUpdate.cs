/*
 * Marks the recording LED action to run on deactivate, using the column added by
 * UpdateActionModel.
 */
using FluentMigrator;

namespace BWC.In.Car.Database.Migrations;

[Migration(202507160001)]
public class RecordingLedUpdate : Migration
{
	public override void Up()
	{
		Update.Table("Action").Set(new { ExecuteOnDeactivate = true })
			.Where(new { ActionId = "recordingled" });
	}

	public override void Down()
	{
	}
}
