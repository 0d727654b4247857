/*
 * Maps GPIO pin changes, action ids and update messages to IAction instances built by
 * ActionFactory, then runs their on or off step or drives an output pin directly through the
 * background GPIO service. RunActionByPinAsync and UpdateAction both end in RunAsync, which builds
 * a new action for every call, so no action object is reused between events. Output pins are
 * addressed by their position in GPIOPins.OutputPins rather than by PinMap value.
 */
using BWC.In.Car.Action.Actions;
using BWC.In.Car.Common;
using BWC.In.Car.GPIO;
using BWC.In.Car.Models;

namespace BWC.In.Car.Action;

public class ActionControl : IActionControl
{
    private readonly GPIOActions gpioActions;
    private readonly GPIOMonitorHWCBackgroundService gpioMonitorHwcBackgroundService;
    private readonly ActionFactory actionFactory;
    private readonly ILogger<ActionControl> logger;

    public ActionControl(
        GPIOActions gpioActions,
        ILogger<ActionControl> logger,
        ActionFactory actionFactory, 
        GPIOMonitorHWCBackgroundService gpioMonitorHwcBackgroundService)
    {
        this.gpioActions = gpioActions;
        this.logger = logger;
        this.actionFactory = actionFactory;
        this.gpioMonitorHwcBackgroundService = gpioMonitorHwcBackgroundService;
    }

    /// <summary>
    /// A new action is created from action.ActionId on each call. A true pinState selects
    /// ExecuteOnAsync and false selects ExecuteOffAsync, which does nothing unless the action
    /// overrides the interface default.
    /// </summary>
    public async Task RunAsync(GPIOActionModel action, bool pinState, CancellationToken ct)
    {
        var relatedAction = actionFactory.CreateAction(action.ActionId);

        if (pinState)
        {
            await relatedAction.ExecuteOnAsync(ct);
        }
        else
        {
            await relatedAction.ExecuteOffAsync(ct);
        }
    }

    /// <summary>
    /// Unknown pins are logged and ignored. A pin going low is dropped unless the action has
    /// ExecuteOnDeactivate set, so most actions fire only on activation.
    /// </summary>
    public async Task RunActionByPinAsync(PinMap updatedPin, bool pinState, CancellationToken ct)
    {
        if (!gpioActions.TryGetActionByPin(updatedPin, out var action))
        {
            logger.LogInformation($"Action doesnt exist: {updatedPin}");
            return;
        }

        //Only process deactivation event if "Execute on deactivate"
        if (!pinState && !action.ExecuteOnDeactivate)
        {
            //When pin is turned off and action is not "Execute on deactivate"
            return;
        }

        logger.LogInformation($"Attempting to run action: {action.ActionName}");

        await RunAsync(action, pinState, ct);
    }

    public async Task StartOutputActionAsync(string actionId, CancellationToken ct)
    {
        if (!gpioActions.TryGetActionById(actionId, out var action))
        {
            logger.LogInformation($"Action doesnt exist: {actionId}");
            return;
        }

        // The index of the action's pin within OutputPins is the port number passed to
        // SetOutputAsync.
        var pinIndex = Array.IndexOf(GPIOPins.OutputPins, action.GIPOPin);
        await gpioMonitorHwcBackgroundService.SetOutputAsync(pinIndex, true, ct);
    }

    public async Task StopOutputActionByPinAsync(PinMap pin, CancellationToken ct)
    {
        var port = Array.IndexOf(GPIOPins.OutputPins, pin);
        // PinMap.NoPin passes this check even when it is absent from OutputPins, so its index of
        // -1 is handed on to SetOutputAsync.
        if(port == -1 && pin != PinMap.NoPin)
        {
            logger.LogInformation($"Could not stop the output: output pin not found");
            return;
        }
        await gpioMonitorHwcBackgroundService.SetOutputAsync(port, false, ct);
    }
    
    public async Task UpdateAction(
        MessageEventData messageEventData,
        CancellationToken ct)
    {
        // If the lookup fails, pinState keeps its default of false, so the update is handled as if
        // the pin were low.
        if (!GPIOMonitor.TryGetPinState(messageEventData.ActionModel.GIPOPin, out var pinState))
        {
            logger.LogWarning("Failed to get pin state when updating action.");
        }
        
        // Nothing is done when both the requested state and the current pin state are off.
        // Otherwise the action is switched off first and then run again below.
        if (!messageEventData.PinStateModel.state && !pinState)
        {
            return;
        }
        
        await RunAsync(messageEventData.ActionModel, false, ct);

        // Input actions are run again with the physical pin state. Output actions have their pin
        // cleared and are then run with the state requested in the message.
        switch (messageEventData.ActionModel.DirectionTypes)
        {
            case PinTypes.Input:
                await RunAsync(messageEventData.ActionModel, pinState, ct);
                break;
            case PinTypes.Output:
                await StopOutputActionByPinAsync(messageEventData.PinMap, ct);
                await RunAsync(messageEventData.ActionModel, messageEventData.PinStateModel.state, ct);
                break;
        }
    }
    
}
