/*
 * Shuts down the machine through WindowsPowerControl when switched on. There is no off step, so a
 * deactivation does nothing.
 */
using Microsoft.Extensions.Logging;
using WinControl;



namespace BWC.In.Car.Action.Actions;

public class ShutdownComputerAction : IAction
{
    private readonly ILogger<ShutdownComputerAction> logger;

    public ShutdownComputerAction(ILogger<ShutdownComputerAction> logger)
    {
        this.logger = logger;
    }

    public Task ExecuteOnAsync(CancellationToken ct)
    {
        logger.LogInformation("Started action: ShutdownComputerAction");
        WindowsPowerControl.Shutdown(0);

        return Task.CompletedTask;
    }
}
