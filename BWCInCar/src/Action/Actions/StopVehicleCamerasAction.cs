/*
 * Stops recording on every camera in the shared camera list service, awaiting the stop calls one
 * by one. It then switches the injected recording LED action off. The cameras come from the list
 * service each time the action runs, not from a list fixed at construction.
 */
using BWC.In.Car.Camera;
using BWC.In.Car.Communication;
using Microsoft.Extensions.Logging;

namespace BWC.In.Car.Action.Actions
{
    public class StopVehicleCamerasAction : IAction
    {
        private readonly CameraListService cameraListService;
        private readonly IAcsCommunicationService acsService;
        private readonly IAction recordingLedAction;
        private readonly ILogger<StopVehicleCamerasAction> logger;

        public StopVehicleCamerasAction(CameraListService cameraListService, IAcsCommunicationService acsService, IAction recordingLedAction, ILogger<StopVehicleCamerasAction> logger)
        {
            this.recordingLedAction = recordingLedAction;
            this.cameraListService = cameraListService;
            this.logger = logger;
            this.acsService = acsService;
        }

        public async Task ExecuteOnAsync(CancellationToken ct)
        {
            logger.LogInformation("Started action: StopVehicleCamerasAction");

            // The list is read at run time, so cameras added to the list service after
            // construction are also stopped.
            foreach (var c in cameraListService.cameraList)
            {
                await acsService.StopRecordingAsync(c.CameraId, ct);
            }

            // This uses the LED action's off path, the reverse of the on path StartCamerasAction
            // runs after starting cameras.
            await recordingLedAction.ExecuteOffAsync(ct);
        }
    }
}
