/*
 * Runs the on steps of two actions concurrently and finishes when both are done. The factory uses
 * it to pair body-worn cameras with vehicle or group cameras.
 */
using Microsoft.Extensions.Logging;

namespace BWC.In.Car.Action.Actions;

public class StartAllCamerasAction : IAction
{
    private readonly IAction startBodywornCamerasAction;
    private readonly IAction startCamerasAction;
    private ILogger<StartAllCamerasAction> logger;

    public StartAllCamerasAction(
        IAction startBodywornCamerasAction,
        IAction startCamerasAction,
        ILogger<StartAllCamerasAction> logger)
    {
        this.startBodywornCamerasAction = startBodywornCamerasAction;
        this.startCamerasAction = startCamerasAction;
        this.logger = logger;
    }

    public async Task ExecuteOnAsync(CancellationToken ct)
    {
        logger.LogInformation("Started action: StartAllCamerasAction");

        // Both tasks start before the await, so a failure in one does not prevent the other from
        // running. The await then rethrows the first exception once both have completed.
        await Task.WhenAll(
            startBodywornCamerasAction.ExecuteOnAsync(ct),
            startCamerasAction.ExecuteOnAsync(ct));
    }
}
