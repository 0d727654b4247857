/*
 * Joins two injected actions into one on/off action. The on path logs and then runs the start
 * action. The off path logs and then runs the stop action's ExecuteOnAsync, not its off path. So
 * the action supplied as the stop action must do its stopping work when it is switched on.
 */
using Microsoft.Extensions.Logging;

namespace BWC.In.Car.Action.Actions
{
    public class StartStopVehicleCamerasAction : IAction
    {
        private readonly IAction startVehicleCamerasAction;
        private readonly IAction stopVehicleCamerasAction;
        private readonly ILogger<StartStopVehicleCamerasAction> logger;

        public StartStopVehicleCamerasAction(IAction startVehicleCamerasAction, IAction stopVehicleCamerasAction, ILogger<StartStopVehicleCamerasAction> logger)
        {
            this.startVehicleCamerasAction = startVehicleCamerasAction;
            this.stopVehicleCamerasAction = stopVehicleCamerasAction;
            this.logger = logger;
        }

        public async Task ExecuteOnAsync(CancellationToken ct)
        {
            logger.LogInformation("Started action: StartStopVehicleCamerasAction");
            await startVehicleCamerasAction.ExecuteOnAsync(ct);
        }

        public async Task ExecuteOffAsync(CancellationToken ct)
        {
            logger.LogInformation("Stopped action: StartStopVehicleCamerasAction");
            // The stop action's ExecuteOnAsync is called here, as the stop action does its work on
            // its on path.
            await stopVehicleCamerasAction.ExecuteOnAsync(ct);
        }
    }
}
