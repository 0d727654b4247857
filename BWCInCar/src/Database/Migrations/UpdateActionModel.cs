/*
 * Adds the ExecuteOnDeactivate column to Action; rows seeded earlier get false from the default.
 */
using FluentMigrator;

namespace BWC.In.Car.Database.Migrations;

[Migration(202503040002)]
public class UpdateActionModel : Migration
{
    public override void Up()
    {
		Alter.Table("Action")
			.AddColumn("ExecuteOnDeactivate").AsBoolean().WithDefaultValue(false);
    }

    public override void Down()
    {
    }
}
