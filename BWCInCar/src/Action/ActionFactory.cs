/*
 * Builds IAction objects from action id strings and wires each one to the shared services it
 * needs. Composite actions are built by recursive calls to CreateAction. For example,
 * "startstoprecording" yields a start action and a stop action for the camera, and each of them
 * holds its own "recordingled" OutputAction. Any id not matched in the switch is treated as a
 * camera group id. The factory also disposes the Bluetooth service, the GPIO monitor and the
 * logger factory it was given.
 */
using BWC.In.Car.Action.Actions;
using BWC.In.Car.Bluetooth;
using BWC.In.Car.Camera;
using BWC.In.Car.Communication;
using BWC.In.Car.GPIO;
using BWC.In.Car.Models;
using Microsoft.Extensions.Logging;

namespace BWC.In.Car.Action;

public class ActionFactory : IDisposable
{
    private readonly IBluetoothService bluetoothService;
    private readonly IAcsCommunicationService acsService;
    private readonly CameraListService cameraService;
    private readonly GPIOActions gpioActions;
    private readonly GPIOMonitorHWCBackgroundService gpioMonitor;
    private readonly ILoggerFactory loggerFactory;
    private readonly ILogger<ActionFactory> logger;
    private readonly IActionMessageEventService messageEventService;

    public ActionFactory(
        IBluetoothService bluetoothService,
        IAcsCommunicationService acsService,
        CameraListService cameraService,
        GPIOActions gpioActions,
        GPIOMonitorHWCBackgroundService gpioMonitor,
        ILoggerFactory loggerFactory, 
        IActionMessageEventService messageEventService)
    {
        this.bluetoothService = bluetoothService;
        this.acsService = acsService;
        this.cameraService = cameraService;
        this.gpioActions = gpioActions;
        this.gpioMonitor = gpioMonitor;
        this.loggerFactory = loggerFactory;
        this.messageEventService = messageEventService;
        logger = loggerFactory.CreateLogger<ActionFactory>();
    }

    /// <summary>
    /// Ids are matched as exact, case-sensitive strings, and "stoprecordingacscameras" and
    /// "stoprecordingacscamerasonignitionoff" produce the same action type. Every call returns new
    /// instances, and nested ids are built again each time. One call for "startrecordingallcameras"
    /// therefore creates a body-worn action, a camera start action and an LED OutputAction.
    /// </summary>
    public IAction CreateAction(string actionId)
    {
        // The two OutputAction cases differ only in the id the action later looks up in
        // GPIOActions. Any other id, including a misspelled one, falls through to
        // StartCameraGroupAction instead of failing.
        IAction action = actionId switch
        {
            "startBodyWornCameras" => new StartBodywornCamerasAction(
                bluetoothService,
                loggerFactory.CreateLogger<StartBodywornCamerasAction>()),
            "startrecordingallcameras" => new StartAllCamerasAction(
                CreateAction("startBodyWornCameras"),
                CreateAction("startrecordingacscameras"),
                loggerFactory.CreateLogger<StartAllCamerasAction>()),
            "stoprecordingacscameras" or "stoprecordingacscamerasonignitionoff" => new StopVehicleCamerasAction(
                cameraService,
                acsService,
                CreateAction("recordingled"),
                loggerFactory.CreateLogger<StopVehicleCamerasAction>()),
            "bookmarkallcameras" => new BookmarkAllCamerasAction(
                cameraService,
                acsService,
                loggerFactory.CreateLogger<BookmarkAllCamerasAction>()),
            "shutdownpc" => new ShutdownComputerAction(
                loggerFactory.CreateLogger<ShutdownComputerAction>()),
            "restartpc" => new RestartComputerAction(
                loggerFactory.CreateLogger<RestartComputerAction>()),
            "startrecordingacscameras" => new StartCamerasAction(
                cameraService.GetEnableRecordCameras(),
                acsService,
                CreateAction("recordingled"),
                loggerFactory.CreateLogger<StartCamerasAction>()),
            "startstoprecording" => new StartStopVehicleCamerasAction(
                CreateAction("startrecordingacscameras"),
                CreateAction("stoprecordingacscameras"),
                loggerFactory.CreateLogger<StartStopVehicleCamerasAction>()),
            "recordingled" => new OutputAction(
                "recordingled",
                gpioActions,
                gpioMonitor,
                messageEventService,
                loggerFactory.CreateLogger<OutputAction>()),
            "componentIsReady" => new OutputAction(
                "componentIsReady",
                gpioActions,
                gpioMonitor,
                messageEventService,
                loggerFactory.CreateLogger<OutputAction>()),
            _ => StartCameraGroupAction(actionId)
        };

        return action;
    }

    /// <summary>
    /// Pairs a body-worn camera start with a StartCamerasAction over the cameras of the given
    /// group, and StartAllCamerasAction runs the two together. The log line is written when the
    /// action is built, not when recording starts.
    /// </summary>
    private IAction StartCameraGroupAction(string groupId)
    {
        logger.LogInformation(@$"Started action: Started recording group with id {groupId}");

        // The group id is used as given to look up the cameras that belong to that group.
        var cameraIds = cameraService.GetCameraIdsByGroup(groupId);
        var groupAction = new StartCamerasAction(
            cameraIds,
            acsService,
            CreateAction("recordingled"),
            loggerFactory.CreateLogger<StartCamerasAction>());
        return new StartAllCamerasAction(CreateAction("startBodyWornCameras"), groupAction, loggerFactory.CreateLogger<StartAllCamerasAction>());
    }
    
    /// <summary>
    /// Only the Bluetooth service, the GPIO monitor and the logger factory are disposed. The other
    /// injected services are left untouched.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            bluetoothService?.Dispose();
            gpioMonitor?.Dispose();
            loggerFactory?.Dispose();
        }
    }
    
    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
