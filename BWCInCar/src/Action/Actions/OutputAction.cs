/*
 * Drives the output pin configured for a named action through the GPIO monitor, then queues a
 * Refresh event. The pin is looked up in GPIOActions on every call, so configuration changes take
 * effect without rebuilding the action. The on and off steps resolve the pin the same way and
 * differ in the value written to it.
 */
using BWC.In.Car.Common;
using BWC.In.Car.GPIO;
using BWC.In.Car.Models;
using Microsoft.Extensions.Logging;

namespace BWC.In.Car.Action.Actions;

public class OutputAction : IAction
{
    private readonly string actionId;
    private readonly GPIOActions gpioActions;
    private readonly GPIOMonitorHWCBackgroundService gpioMonitor;
    private readonly IActionMessageEventService actionMessageEventService;
    private readonly ILogger<OutputAction> logger;

    public OutputAction(
        string actionId,
        GPIOActions gpioActions,
        GPIOMonitorHWCBackgroundService gpioMonitor,
        IActionMessageEventService actionMessageEventService,
        ILogger<OutputAction> logger)
    {
        this.actionId = actionId;
        this.gpioActions = gpioActions;
        this.gpioMonitor = gpioMonitor;
        this.logger = logger;
        this.actionMessageEventService = actionMessageEventService;
    }

    public async Task ExecuteOnAsync(CancellationToken ct)
    {
        logger.LogInformation("Started action: OutputAction");

        if (!gpioActions.TryGetActionById(actionId, out var action))
        {
            logger.LogInformation($"Action not found: {actionId}");
            return;
        }

        // The port is the pin's position in GPIOPins.OutputPins. If the action's pin is the third
        // entry, for example, pinIndex is 2 and pinMap is that entry. A pin that is not in the
        // list gives -1 and PinMap.NoPin, and -1 is still passed to SetOutputAsync.
        var pinIndex = Array.IndexOf(GPIOPins.OutputPins, action.GIPOPin);
        var pinMap = pinIndex == -1
            ? PinMap.NoPin
            : GPIOPins.OutputPins[pinIndex];

        await gpioMonitor.SetOutputAsync(pinIndex, true, ct);

        // The event is queued only after the pin has been set. No action model is supplied, so the
        // constructor default leaves ActionModel null.
        actionMessageEventService.AddTriggerEvent(
            new MessageEventData(
                MessageEventType.Refresh,
                new PinStateModel() { state = true, port = pinIndex },
                pinMap));
    }

    public async Task ExecuteOffAsync(CancellationToken ct)
    {
        logger.LogInformation("Stopped action: OutputAction");

        if (!gpioActions.TryGetActionById(actionId, out var action))
        {
            logger.LogInformation($"Action not found: {actionId}");
            return;
        }

        var pinIndex = Array.IndexOf(GPIOPins.OutputPins, action.GIPOPin);
        var pinMap = pinIndex == -1
            ? PinMap.NoPin
            : GPIOPins.OutputPins[pinIndex];

        // Same lookup as in ExecuteOnAsync, but this writes false to the pin.
        await gpioMonitor.SetOutputAsync(pinIndex, false, ct);

        actionMessageEventService.AddTriggerEvent(
            new MessageEventData(
                MessageEventType.Refresh,
                new PinStateModel() { state = true, port = pinIndex },
                pinMap));
    }
}
