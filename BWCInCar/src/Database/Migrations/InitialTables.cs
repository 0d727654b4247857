/*
 * Creates the first schema: camera settings, camera group membership, application identity, and
 * the Action table that later migrations seed and extend.
 */
using FluentMigrator;

namespace BWC.In.Car.Database.Migrations;

[Migration(202311240001)]
public class InitialTables : Migration
{
	public override void Up()
	{
		Create.Table("CameraSetting")
				.WithColumn("CameraId").AsString().PrimaryKey().NotNullable()
				.WithColumn("CameraName").AsString()
				.WithColumn("Address").AsString()
				.WithColumn("MacAddress").AsString()
				.WithColumn("Model").AsString()
				.WithColumn("RecordVideo").AsBoolean()
		;

		// Has no primary key, so a camera may belong to several groups, and each CameraId must
		// reference an existing CameraSetting row.
		Create.Table("CameraGroup")
			.WithColumn("CameraId").AsString().NotNullable().ForeignKey("CameraSetting", "CameraId")
			.WithColumn("GroupID").AsString().NotNullable();

		Create.Table("AppSetting")
				.WithColumn("MachineId").AsString().PrimaryKey().NotNullable()
				.WithColumn("SystemUUID").AsString().NotNullable();

		// ActionId is the key that the seeding and rename migrations match on.
		Create.Table("Action")
			.WithColumn("ActionId").AsString().PrimaryKey().NotNullable()
			.WithColumn("GIPOPin").AsString().NotNullable()
			.WithColumn("ActionName").AsString().NotNullable()
			.WithColumn("ActionSystem").AsInt64().NotNullable()
			.WithColumn("DirectionTypes").AsString().NotNullable();
	}

	public override void Down()
	{
	}
}
