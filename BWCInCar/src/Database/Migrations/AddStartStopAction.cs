/*
 * Inserts the start-and-stop system action as a single Action row.
 */
using BWC.In.Car.Models;
using FluentMigrator;

namespace BWC.In.Car.Database.Migrations;

[Migration(202503050001)]
public class AddStartStopAction : Migration
{
    public override void Up()
    {
		var startstopAction = new GPIOActionModel
		{
			ActionName = "Start and stop recording on vehicle cameras",
			GIPOPin = GPIO.PinMap.NoPin,
			ActionId = "startstoprecording",
			ActionSystem = true,
			DirectionTypes = PinTypes.Input,
			ExecuteOnDeactivate = true
		};
		// Projects the model onto an anonymous object so only these six properties become column
		// names; this is a plain insert, so an existing startstoprecording row would violate the
		// primary key.
		var action = new
		{
			startstopAction.ActionName,
			startstopAction.ActionId,
			startstopAction.GIPOPin,
			startstopAction.ActionSystem,
			startstopAction.DirectionTypes,
			startstopAction.ExecuteOnDeactivate
		};
				
		Insert.IntoTable("Action").Row(action);
    }

    public override void Down()
    {
    }
}
