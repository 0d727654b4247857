/*
 * Restarts the machine through WindowsPowerControl when switched on. There is no off step, so a
 * deactivation does nothing.
 */
using Microsoft.Extensions.Logging;
using WinControl;

namespace BWC.In.Car.Action.Actions;

public class RestartComputerAction : IAction
{
    private readonly ILogger<RestartComputerAction> logger;

    public RestartComputerAction(ILogger<RestartComputerAction> logger)
    {
        this.logger = logger;
    }

    public Task ExecuteOnAsync(CancellationToken ct)
    {
        logger.LogInformation("Started action: RestartComputerAction");
        WindowsPowerControl.Restart(0);

        return Task.CompletedTask;
    }
}
