using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using BWC.In.Car.Telemetry;
using BWC.In.Car.Telemetry.Model;
using BWC.In.Car.Action;
using BWC.In.Car.Models;
using BWC.In.Car.Common;
using BWC.In.Car.Debugging;

namespace BWC.In.Car.GPIO
{
    public class GPIOMonitorHWCBackgroundService : BackgroundService
    {
        // Classes dependent on IO pins
        private GPIOMonitor gpioMonitor;

        // Injection Services
        private readonly ILogger<GPIOMonitorHWCBackgroundService> logger;
        private readonly TelemetryData telemetryData;
        private readonly IActionMessageEventService actionMessageEventService;
        private readonly PinStateChangeSimulator pinStateChangeSimulator;

        private SemaphoreSlim ledSemaphoreLock = new SemaphoreSlim(1, 1);

        const int NumberOfGPIOPorts = 8;

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate void ProgressCallbackGPIO(PinStateModel value);

        // The Connect() function establishes a connection to the board using I2C communication protocol. If the connection can be successfully made, the function will return a non-zero value.
        [DllImport(StringConstants.AxisOnLogicNativeDLL)]
        private static extern IntPtr Connect();

        // The Disconnect() function closes the existing communication channel if a valid connection has been established in prior step. If no valid connection exists, the function returns early and performs no action.
        [DllImport(StringConstants.AxisOnLogicNativeDLL)]
        private static extern void Disconnect(IntPtr fd);

        // The GetGPIOState() function retrieves the current state of the On-Board GPIO pins as an array with one value per pin.
        [DllImport(StringConstants.AxisOnLogicNativeDLL)]
        private static extern IntPtr GetGPIOState();

        [DllImport(StringConstants.AxisOnLogicNativeDLL)]
        private static extern void GPIORead([MarshalAs(UnmanagedType.FunctionPtr)] ProgressCallbackGPIO callbackPointer, IntPtr fd);

        // The GPIOWrite() function takes a port and a state, and sends data to that port to change the state.
        [DllImport(StringConstants.AxisOnLogicNativeDLL)]
        private static extern void GPIOWrite(int port, bool state, IntPtr fd);

        private IntPtr ioPinsPointer = IntPtr.Zero;

        public GPIOMonitorHWCBackgroundService(GPIOMonitor gpioMonitor,
                                                ILogger<GPIOMonitorHWCBackgroundService> logger,
                                                TelemetryData telemetryData,
                                                IActionMessageEventService actionMessageEventService,
                                                PinStateChangeSimulator pinStateChangeSimulator)
        {
            this.gpioMonitor = gpioMonitor;
            this.logger = logger;
            this.telemetryData = telemetryData;
            this.actionMessageEventService = actionMessageEventService;
            this.pinStateChangeSimulator = pinStateChangeSimulator;

            this.pinStateChangeSimulator.OnSimulatePinStateChanged += ChangePinState;
        }


        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            try
            {
                while (!stoppingToken.IsCancellationRequested)
                {
                    if (ioPinsPointer == IntPtr.Zero)
                    {
                        ioPinsPointer = Connect();

                        if (ioPinsPointer != IntPtr.Zero)
                        {
                            logger.LogInformation("Is connected trying to turn on / off all pins now.");

                            // Let's toggle all pins on/off once
                            await TurnOnAllPinsAsync(stoppingToken);

                            await Task.Delay(TimeSpan.FromSeconds(1), stoppingToken);

                            await TurnOffAllPinsAsync(stoppingToken);

                            await Task.Delay(TimeSpan.FromSeconds(1), stoppingToken);

                            // Once all pins are toggled, we poll the state of all connected pins.
                            // At (some point during) the startup the GPIO board will send messages as if the digital input pins are flipping for all pins based on their actual state.
                            MarshalUnmanagedArrayToArray(GetGPIOState(), NumberOfGPIOPorts, out int[] boardPinState);

                            for (int i = 0; i < boardPinState.Length; i++)
                            {
                                var pinState = boardPinState[i] == 0;
                                gpioMonitor.PortStates[i] = pinState;
                                if (pinState)
                                {
                                    // The following log message is useful to identify pin configurations that need to be laid out differently - for example digital outputs connected to the digital inputs.
                                    // or multiple inputs bridged together.
                                    logger.LogInformation($"Pin {i} was enabled at startup");
                                    actionMessageEventService.AddTriggerEvent(new MessageEventData(
                                        MessageEventType.PinHasChangedState,
                                        new PinStateModel() { state = pinState, port = i },
                                        GPIOPins.InputPins[i],
                                        null));
                                }
                            }

                            logger.LogInformation("Connected to GPIO board.");

                            actionMessageEventService.AddTriggerEvent(new MessageEventData(
                                MessageEventType.GPIOBoardIsConnected,
                                new PinStateModel(),
                                PinMap.NoPin,
                                null));
                        }
                        else
                        {
                            logger.LogInformation("Is not connected to GPIO board will retry in 5 seconds.");

                            await Task.Delay(TimeSpan.FromSeconds(5), stoppingToken);
                        }
                    }
                    else
                    {
                        GPIORead(pin =>
                        {
                            try
                            {
                                ChangePinState(this, pin);
                            }
                            catch (Exception ex)
                            {
                                logger.LogError(ex, "Error in main loop in GPIOMonitorHWCBackgroundService.");

                                telemetryData.AddOrUpdateTelemetryErrors(ex.Message, ex.StackTrace);
                            }
                        }, ioPinsPointer);

                        await Task.Delay(TimeSpan.FromMilliseconds(200), stoppingToken);
                    }
                }
            }
            finally
            {
                // Do cleanup ...
                if (ioPinsPointer != IntPtr.Zero)
                {
                    await TurnOffAllPinsAsync(CancellationToken.None);

                    Disconnect(ioPinsPointer);

                    ledSemaphoreLock.Dispose();

                    logger.LogInformation("Dispose FD to GPIO board.");
                }

                pinStateChangeSimulator.OnSimulatePinStateChanged -= ChangePinState;
            }
        }

        /// <summary>
        /// Sets the state of a given output pin. If pin is -1 then it will do nothing.
        /// </summary>
        /// <param name="pin"></param>
        /// <param name="state"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        public async Task SetOutputAsync(int pin, bool state, CancellationToken ct)
        {
            await ledSemaphoreLock.WaitAsync(ct);

            try
            {
                if (pin == -1)
                {
                    return;
                }

                await Task.Delay(TimeSpan.FromMilliseconds(10), ct);

                GPIOWrite(pin, state, ioPinsPointer);

                var portIndex = GPIOPins.InputPins.Length + pin;

                gpioMonitor.PortStates[portIndex] = state;

                logger.LogInformation($"Turned on output pin: {pin}");
            }
            finally
            {
                ledSemaphoreLock.Release();
            }
        }

        private async Task TurnOnAllPinsAsync(CancellationToken ct = default)
        {
            for (var i = 0; i < GPIOPins.InputPins.Length; i++)
            {
                logger.LogInformation($"Turning On the pin with number: {i}");

                await SetOutputAsync(i, true, ct);
            }
        }

        private async Task TurnOffAllPinsAsync(CancellationToken ct = default)
        {
            for (var i = 0; i < GPIOPins.InputPins.Length; i++)
            {
                logger.LogInformation($"Turning off the pin with number: {i}");

                await SetOutputAsync(i, false, ct);
            }
        }

        private static void MarshalUnmanagedArrayToArray<T>(IntPtr unmanagedArray, int length, out T[] managedArray)
        {
            var size = Marshal.SizeOf(typeof(T));
            managedArray = new T[length];
            for (int i = 0; i < length; i++)
            {
                IntPtr ins = new IntPtr(unmanagedArray.ToInt64() + i * size);
                managedArray[i] = Marshal.PtrToStructure<T>(ins);
            }
        }

        private void ChangePinState(object sender, PinStateModel pin)
        {
            gpioMonitor.PortStates[pin.port] = pin.state;

            actionMessageEventService.AddTriggerEvent(new MessageEventData(
                MessageEventType.PinHasChangedState,
                pin,
                GPIOPins.InputPins[pin.port],
                null));
        }
    }
}
