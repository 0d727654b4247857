/*
 * Seeds the Action table with the built-in system actions, each with no pin assigned, eight as
 * inputs and two as outputs. Rows are written one at a time with Dapper on the runner's connection
 * and transaction.
 */
using BWC.In.Car.Models;
using Dapper;
using FluentMigrator;

namespace BWC.In.Car.Database.Migrations;

[Migration(202503040001)]
public class DefaultActionValues : Migration
{
	/// <summary>
	/// ExecuteOnDeactivate is left unset because that column is only added by the next migration in
	/// version order.
	/// </summary>
	private readonly IEnumerable<GPIOActionModel> defaultGPIOActions =
	[
		new GPIOActionModel()
		{
			// Several of these names are rewritten later by the rename migrations, which match on
			// ActionId.
			ActionName = "Start recording on body worn cameras",
			GIPOPin = GPIO.PinMap.NoPin,
			ActionId = "startBodyWornCameras",
			ActionSystem = true,
			DirectionTypes = PinTypes.Input
		},
		new GPIOActionModel()
		{
			ActionName = "Start recording on all cameras",
			GIPOPin = GPIO.PinMap.NoPin,
			ActionId = "startrecordingallcameras",
			ActionSystem = true,
			DirectionTypes = PinTypes.Input
		},
		new GPIOActionModel()
		{
			ActionName = "Start recording on ACS cameras",
			GIPOPin = GPIO.PinMap.NoPin,
			ActionId = "startrecordingacscameras",
			ActionSystem = true,
			DirectionTypes = PinTypes.Input
		},
		new GPIOActionModel()
		{
			ActionName = "Stop recording on ACS cameras",
			GIPOPin = GPIO.PinMap.NoPin,
			ActionId = "stoprecordingacscameras",
			ActionSystem = true,
			DirectionTypes = PinTypes.Input
		},
		new GPIOActionModel()
		{
			ActionName = "Stop recording on ACS cameras when vehicle is shut down",
			GIPOPin = GPIO.PinMap.NoPin,
			ActionId = "stoprecordingacscamerasonignitionoff",
			ActionSystem = true,
			DirectionTypes = PinTypes.Input
		},
		new GPIOActionModel()
		{
			ActionName = "Shutdown PC",
			GIPOPin = GPIO.PinMap.NoPin,
			ActionId = "shutdownpc",
			ActionSystem = true,
			DirectionTypes = PinTypes.Input
		},
		new GPIOActionModel()
		{
			ActionName = "Restart PC",
			GIPOPin = GPIO.PinMap.NoPin,
			ActionId = "restartpc",
			ActionSystem = true,
			DirectionTypes = PinTypes.Input
		},
		new GPIOActionModel()
		{
			ActionName = "Set bookmark on all cameras",
			GIPOPin = GPIO.PinMap.NoPin,
			ActionId = "bookmarkallcameras",
			ActionSystem = true,
			DirectionTypes = PinTypes.Input
		},
		new GPIOActionModel()
		{
			ActionName = "Recording LED",
			GIPOPin = GPIO.PinMap.NoPin,
			ActionId = "recordingled",
			ActionSystem = true,
			DirectionTypes = PinTypes.Output
		},
		new GPIOActionModel()
		{
			ActionName = "Component Is Ready LED",
			GIPOPin = GPIO.PinMap.NoPin,
			ActionId = "componentIsReady",
			ActionSystem = true,
			DirectionTypes = PinTypes.Output
		}
	];

	public override void Up()
	{
		Execute.WithConnection((connection, transaction) =>
		{
			foreach(var action in defaultGPIOActions)
			{
				// Lists only the five columns the table has at this version, with property names
				// that match the SQL parameter names.
				var parameters = new
				{
					action.ActionName,
					action.ActionId,
					action.GIPOPin,
					action.ActionSystem,
					action.DirectionTypes
				};
				// INSERT OR IGNORE skips an action whose ActionId primary key already exists, so
				// rows already present keep their pin and name and the loop does not fail.
				connection.Execute(@"INSERT OR IGNORE INTO Action (ActionId, GIPOPin, ActionName, ActionSystem, DirectionTypes) 
						VALUES (@ActionId, @GIPOPin, @ActionName, @ActionSystem, @DirectionTypes)",
					parameters, transaction);
			}
		});
	}

	public override void Down()
	{
	}
}
