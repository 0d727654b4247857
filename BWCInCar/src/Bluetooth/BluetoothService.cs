/*
 * Sends the beacon for the configured system UUID through an injected IBeacon and reports its
 * state through an event and a pollable counter. SendBeaconAsync first checks that the UUID parses
 * as a Guid. It then raises the counter and the event before awaiting the beacon, and lowers both
 * in finally, so listeners see one change at the start and one at the end whatever the outcome.
 * Cancellation is logged and rethrown. Other failures are logged, recorded in telemetry and not
 * passed on. Dispose releases the beacon once.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using BWC.In.Car.Common;
using BWC.In.Car.Telemetry;
using BWC.In.Car.Telemetry.Model;
using Microsoft.Extensions.Logging;

namespace BWC.In.Car.Bluetooth;
public class BluetoothService : IBluetoothService, IDisposable
{
    private readonly AppSetting appSetting;
    private readonly ILogger<BluetoothService> logger;

    private readonly IBeacon beacon;
    private readonly TelemetryData telemetryData;
    /// <summary>
    /// Count of sends in progress, changed only through Interlocked so concurrent calls stay
    /// consistent.
    /// </summary>
    private int isSending;
    private bool disposedValue;

    public BluetoothService(AppSetting appSetting,
        ILogger<BluetoothService> logger,
        TelemetryData telemetryData,
        IBeacon beacon)
    {
        this.appSetting = appSetting;
        this.logger = logger;
        this.telemetryData = telemetryData;
        this.beacon = beacon;
    }

    public event EventHandler<EventArgs>? BeaconStateChanged;

    /// <summary>
    /// This method transmits the bluetooth beacon for configured bus.
    /// </summary>
    public async Task SendBeaconAsync(CancellationToken ct)
    {
        // An invalid UUID returns before the counter or the event is touched, so no state change
        // is signalled.
        if (!IsSystemUuidValid()) {
            logger.LogWarning("System UUID Not Valid: {systemUUID}", appSetting.systemUUID);
            return;
        }

        try
        {
            // Incremented before the event fires so handlers that call IsBluetoothBeaconSending
            // already see the new state.
            Interlocked.Increment(ref isSending);
            BeaconStateChanged?.Invoke(this, EventArgs.Empty);
            await beacon.StartAsync(appSetting.systemUUID, DateTime.UtcNow, ct);
        }
        catch (OperationCanceledException)
        {
            logger.LogInformation("Sending of bluetooth beacon was cancelled");
            // Rethrown so the caller sees the cancellation; the finally block still lowers the
            // counter first.
            throw;
        }
        catch (Exception ex) {
            logger.LogError(ex, "{method} failed when trying to send beacon with error: {exceptionMessage}", nameof(SendBeaconAsync), ex);
            telemetryData.AddOrUpdateTelemetryErrors(ex.Message, ex.StackTrace);
        }
        finally
        {
            Interlocked.Decrement(ref isSending);
            BeaconStateChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Comparing with 1 and writing 1 makes this an atomic read; it is true only while the count is
    /// exactly 1.
    /// </summary>
    public bool IsBluetoothBeaconSending() => Interlocked.CompareExchange(ref isSending, 1, 1) == 1;

    public bool IsSystemUuidValid() => Guid.TryParse(appSetting.systemUUID, out _);

    #region IDisposable implementation

    protected virtual void Dispose(bool disposing)
    {
        // The flag makes later Dispose calls do nothing.
        if (!disposedValue)
        {
            if (disposing)
            {
                beacon?.Dispose();
            }

            disposedValue = true;
        }
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    #endregion
}
