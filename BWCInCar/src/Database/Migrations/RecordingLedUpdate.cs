using FluentMigrator;

namespace BWC.In.Car.Database.Migrations;

[Migration(202507160001)]
public class RecordingLedUpdate : Migration
{
	public override void Up()
	{
		var updateBool = true;
		Update.Table("Action").Set(new { ExecuteOnDeactivate = updateBool })
			.Where(new { ActionId = "recordingled" });
	}

	public override void Down()
	{
	}
}
