using BWC.In.Car.Bluetooth;
using BWC.In.Car.Common;
using Microsoft.Extensions.Logging;

namespace BWC.In.Car.Action.Actions;

public class StartBodywornCamerasAction : IAction, IDisposable
{
    private readonly IBluetoothService bluetoothService;
    private readonly ILogger<StartBodywornCamerasAction> logger;
    private CancellationTokenSource? cts = new();

    public StartBodywornCamerasAction(IBluetoothService bluetoothService, ILogger<StartBodywornCamerasAction> logger)
    {
        this.bluetoothService = bluetoothService;
        this.logger = logger;
    }

    public async Task ExecuteOnAsync(CancellationToken ct)
    {
        try
        {
            using var linkedCancellationToken = CancellationTokenSource.CreateLinkedTokenSource(ct, cts.Token);

            if (bluetoothService.IsBluetoothBeaconSending())
            {
                // Prior beacon still running, replace it
                await cts.CancelAsync();
            }

            await bluetoothService.SendBeaconAsync(linkedCancellationToken.Token);
        }
        catch (OperationCanceledException)
        {
            logger.LogInformation($"Canceled bluetooth beacon advertising.");
            cts?.Dispose();
            cts = new CancellationTokenSource();
        }
        catch (Exception e)
        {
            logger.LogError(e, $"Failed to start bluetooth beacon.");
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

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
