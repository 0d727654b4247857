/*
 * Starts recording on each camera id given at construction, one at a time through the ACS
 * communication service. It then runs the on path of the injected recording LED action. Each start
 * call is awaited before the next one begins. If a call throws, the remaining cameras are skipped
 * and the LED action is not run.
 */
using BWC.In.Car.Communication;
using Microsoft.Extensions.Logging;

namespace BWC.In.Car.Action.Actions
{
    public class StartCamerasAction : IAction
    {
        private readonly IAction recordingLedAction;
        private readonly IAcsCommunicationService acsService;
        private readonly ILogger<StartCamerasAction> logger;
        private IReadOnlyList<string> cameras;

        public StartCamerasAction(IReadOnlyList<string> cameras, IAcsCommunicationService acsService, IAction recordingLedAction, ILogger<StartCamerasAction> logger)
        {
            this.cameras = cameras;
            this.recordingLedAction = recordingLedAction;
            this.acsService = acsService;
            this.logger = logger;
        }

        public async Task ExecuteOnAsync(CancellationToken ct)
        {
            logger.LogInformation("Started action: StartCamerasAction");

            foreach (var c in cameras)
            {
                await acsService.StartRecordingAsync(c, ct);
            }

            await recordingLedAction.ExecuteOnAsync(ct);
        }
    }
}
