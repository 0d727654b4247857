/*
 * Starts a Bluetooth beacon for body-worn cameras and replaces any beacon that is still being
 * sent. The cancellation source is static, so every instance the factory creates shares it, and a
 * new start from any instance cancels the previous send.
 */
using BWC.In.Car.Bluetooth;
using BWC.In.Car.Common;
using Microsoft.Extensions.Logging;

namespace BWC.In.Car.Action.Actions;

public class StartBodywornCamerasAction : IAction, IDisposable
{
    private readonly IBluetoothService bluetoothService;
    private readonly ILogger<StartBodywornCamerasAction> logger;
    /// <summary>
    /// This is one source for all instances, replaced whenever a running beacon is superseded or a
    /// send has been cancelled.
    /// </summary>
    private static CancellationTokenSource? cts = new();

    public StartBodywornCamerasAction(IBluetoothService bluetoothService, ILogger<StartBodywornCamerasAction> logger)
    {
        this.bluetoothService = bluetoothService;
        this.logger = logger;
    }

    public async Task ExecuteOnAsync(CancellationToken ct)
    {
        try
        {
            if (bluetoothService.IsBluetoothBeaconSending())
            {
                // Prior beacon still running, replace it
                await cts.CancelAsync();
                cts = new CancellationTokenSource();
            }

            // The linked source ends the send when either the caller's token or the shared static
            // source is cancelled.
            using var linkedCancellationToken = CancellationTokenSource.CreateLinkedTokenSource(ct, cts.Token);

            await bluetoothService.SendBeaconAsync(linkedCancellationToken.Token);
        }
        catch (OperationCanceledException)
        {
            logger.LogInformation($"Canceled bluetooth beacon advertising.");
            // A beacon that replaced this one already holds a new source; only a cancelled one is renewed.
            if (cts?.IsCancellationRequested == true)
            {
                cts?.Dispose();
                cts = new CancellationTokenSource();
            }
        }
        catch (Exception e)
        {
            // Other failures are logged and swallowed, so callers such as StartAllCamerasAction
            // never see them.
            logger.LogError(e, $"Failed to start bluetooth beacon.");
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Disposing an instance also disposes the injected Bluetooth service, and it cancels and
    /// clears the static source shared by all instances.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            bluetoothService?.Dispose();
            
            cts?.Cancel();
            cts?.Dispose();
            cts = null;
        }
    }
}
