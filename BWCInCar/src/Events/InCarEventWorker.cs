/*
 * Runs a background loop that drains queued message events from IActionMessageEventService and
 * handles each one by its type. A board connection starts the componentIsReady output action, a
 * pin change starts that pin's action without waiting for it, a pin update awaits an action
 * update, and a refresh only notifies subscribers. Every type except GPIOBoardIsConnected raises
 * PinHasChangedEvent. The loop sleeps 10 ms only when the service reports nothing pending. Any
 * failure other than task cancellation is logged and recorded in telemetry, and then polling
 * resumes.
 */
using BWC.In.Car.Action;
using BWC.In.Car.Common;
using BWC.In.Car.GPIO;
using BWC.In.Car.Telemetry;
using BWC.In.Car.Telemetry.Model;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace BWC.In.Car.Events
{
    // Description : This class handles incomming events from IO pins on the ioboard
    //               Actions are performed on a background thread to keep during responses as fast as possible
    //               Pins pasted as events are converted to event that trigger actions
    public class InCarEventWorker : BackgroundService
    {
        // Injection variables
        private readonly ILogger<InCarEventWorker> logger;
        private readonly TelemetryData telemetryData;
        private readonly IActionMessageEventService actionMessageEventService;
        private readonly IActionControl actionControl;

        /// <summary>
        /// Raised for pin changes, pin updates and refreshes. The Task a handler returns is not
        /// awaited, so handlers must not rely on the loop waiting for them.
        /// </summary>
        public event Func<Task> PinHasChangedEvent;

        public InCarEventWorker(ILogger<InCarEventWorker> logger,
            TelemetryData telemetryData,
            IActionMessageEventService actionMessageEventService,
            IActionControl actionControl)
        {
            this.logger = logger;
            this.telemetryData = telemetryData;
            this.actionMessageEventService = actionMessageEventService;
            this.actionControl = actionControl;
        }

        protected override async Task ExecuteAsync(CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                try
                {
                    // Each pass works through the batch the service returns, then checks whether
                    // more events are pending before deciding to sleep.
                    foreach (var messageEventData in actionMessageEventService.GetAllTriggeredEvents())
                    {
                        // Read for every event type, though only PinHasChangedState uses it.
                        var pinState = messageEventData.PinStateModel.state;

                        switch (messageEventData.MessageEventType)
                        {
                            case MessageEventType.GPIOBoardIsConnected:

                                logger.LogInformation("ComponentIsReady event has been triggered.");

                                await actionControl.StartOutputActionAsync("componentIsReady", ct);

                                break;

                            case MessageEventType.PinHasChangedState:
                                {
                                    logger.LogInformation("PinHasChangedState event has been triggered.");

                                    PinHasChangedEvent?.Invoke();

                                    // Not awaited, so a slow pin action cannot hold back later
                                    // events in the queue.
                                    RunActionOnBackgroundThread(messageEventData.PinMap, pinState, ct);

                                    break;
                                }
                            case MessageEventType.PinHasUpdated:
                                {
                                    logger.LogInformation("PinHasBeenUpdated event has been triggered.");

                                    // Awaited first, so PinHasChangedEvent fires only after
                                    // UpdateAction completes.
                                    await actionControl.UpdateAction(messageEventData, ct);

                                    PinHasChangedEvent?.Invoke();

                                    break;
                                }

                            case MessageEventType.Refresh:
                                {
                                    logger.LogInformation("Refresh event has been triggered");

                                    PinHasChangedEvent?.Invoke();

                                    break;
                                }
                            default:
                                break;
                        }
                    }

                    // Skipping the delay while events remain lets a burst drain without a 10 ms
                    // pause on each pass.
                    if (!actionMessageEventService.AnyEventsToProcess())
                        await Task.Delay(TimeSpan.FromMilliseconds(10), ct);
                }
                catch (TaskCanceledException) { }
                catch (Exception ex)
                {
                    // The error is swallowed after it is recorded, so one bad event does not stop
                    // the worker; only the while condition ends the loop on cancellation.
                    logger.LogCritical(ex, "Failed to process events from InCarEventWorker");

                    telemetryData.AddOrUpdateTelemetryErrors(ex.Message, ex.StackTrace);
                }
            }
        }

        // We use this to make sure the action can be executed on a separate thread so this does not have to wait for the actions to be completed
        private void RunActionOnBackgroundThread(PinMap pinMap, bool pinState, CancellationToken ct)
        {
            // The task is discarded, so neither its completion nor any exception from
            // RunActionByPinAsync reaches ExecuteAsync.
            Task.Run(async () =>
            {
                await actionControl.RunActionByPinAsync(pinMap, pinState, ct);
            }, ct);
        }
    }
}
