/*
 * Adds a boolean IsBadTimeFlagOn column to AppSetting; existing rows get false from the default
 * value.
 */
using FluentMigrator;

namespace BWC.In.Car.Database.Migrations;

[Migration(202512100001)]
public class AddBadTimeColumnToAppSetting : Migration
{
	public override void Up()
	{
		Alter.Table("AppSetting")
			.AddColumn("IsBadTimeFlagOn").AsBoolean().WithDefaultValue(false);
	}

	public override void Down()
	{
	}
}
