/*
 * Advertises a beacon through the Windows Bluetooth LE publisher. It loads the manufacturer data,
 * starts the publisher, waits for the status to reach Started, keeps advertising for a fixed
 * period and then stops. A semaphore lets only one StartAsync run at a time, because the publisher
 * and its manufacturer data list are shared. The StatusChanged handler completes the
 * TaskCompletionSource that StartAsync awaits, which links the publisher event to the waiting
 * call.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Devices.Bluetooth.Advertisement;
using Windows.Storage.Streams;

namespace BWC.In.Car.Bluetooth.Native;

public class NativeBeaconControl : IBeacon, IDisposable
{
    private readonly SemaphoreSlim bluetoothSemaphore = new(1, 1);
    private readonly BluetoothLEAdvertisementPublisher bluetoothLEAdvertisementPublisher = new();

    private const int NumberOfSecondsToSendBeacon = 10;
    private const int NumberOfSecondsBeforeTimeOut = 30;

    private const ushort AxisManufacturerId = 0xD5B; // 3419

    private readonly ILogger<NativeBeaconControl> logger;
    /// <summary>
    /// Set for the span of a single StartAsync call and reset to null in its finally block. The
    /// status handler completes it.
    /// </summary>
    private TaskCompletionSource<bool>? btIsStartedTcs;

    private bool disposedValue;

    public NativeBeaconControl(ILogger<NativeBeaconControl> logger)
    {
        this.logger = logger;
        bluetoothLEAdvertisementPublisher.StatusChanged += BluetoothPublisherStatusHasChanged;
    }

    public async Task StartAsync(string systemUuid, DateTime beaconSendDateTime, CancellationToken ct)
    {     
        var semaphoreAcquired = false;
      
        try
        {
            // If ct is cancelled during this wait, semaphoreAcquired stays false. The finally
            // block then neither stops the publisher nor releases a slot that was never taken.
            await bluetoothSemaphore.WaitAsync(ct);
            semaphoreAcquired = true;

            btIsStartedTcs = new TaskCompletionSource<bool>();
            
            bluetoothLEAdvertisementPublisher.Advertisement.ManufacturerData.Add(GetManufacturerData(systemUuid,
                beaconSendDateTime));

            // Cancellation while waiting marks the TCS as cancelled, so the WhenAny below returns
            // early.
            ct.Register(() => { btIsStartedTcs?.TrySetCanceled(); });

            bluetoothLEAdvertisementPublisher.Start();
            // Waits at most 30 seconds for the Started status. WhenAny does not throw on timeout,
            // so the check below decides what happens.
            await Task.WhenAny(btIsStartedTcs.Task, Task.Delay(TimeSpan.FromSeconds(NumberOfSecondsBeforeTimeOut)));

            // A cancelled TCS counts as completed, so awaiting it here throws and control goes to
            // finally. A true result leads to 10 seconds of advertising, and that delay can also
            // be cancelled.
            if (btIsStartedTcs is not null && btIsStartedTcs.Task.IsCompleted && await btIsStartedTcs.Task)
            {
                logger.LogInformation($"Starting sending beacons from native Bluetooth device, will send " +
                                      $"beacons for {NumberOfSecondsToSendBeacon} seconds.");
                await Task.Delay(TimeSpan.FromSeconds(NumberOfSecondsToSendBeacon), ct);
            }
            else
            {
                logger.LogWarning($"Bluetooth beacon timed out after {NumberOfSecondsBeforeTimeOut} seconds. " +
                                    $"It never got to starting state.");
            }
        }
        finally
        {
            // Stop, clear and release run only for the call that holds the semaphore. This leaves
            // the publisher empty for the next call.
            if (semaphoreAcquired)
            {
                bluetoothLEAdvertisementPublisher.Stop();
                bluetoothLEAdvertisementPublisher.Advertisement.ManufacturerData.Clear();
                btIsStartedTcs = null;
                bluetoothSemaphore.Release();    
            }
            logger.LogInformation("Stopped sending beacons from native Bluetooth device.");
        }
    }
    
    /// <summary>
    /// The disposedValue flag makes repeated calls do nothing. The first call unsubscribes the
    /// status handler and disposes the semaphore.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                bluetoothLEAdvertisementPublisher.StatusChanged -= BluetoothPublisherStatusHasChanged;
                bluetoothSemaphore?.Dispose();
            }
            disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    private void
        BluetoothPublisherStatusHasChanged(BluetoothLEAdvertisementPublisher sender,
            BluetoothLEAdvertisementPublisherStatusChangedEventArgs newStatus)
    {
        logger.LogInformation($"Native Bluetooth status: {newStatus.Status}");
        // Only the Started status completes the wait. Every other status is only logged.
        if (newStatus.Status == BluetoothLEAdvertisementPublisherStatus.Started)
        {
            btIsStartedTcs!.TrySetResult(true);
        }
    }

    /// <summary>
    /// Wraps the payload from BluetoothHelper in manufacturer data that carries the constant
    /// company id. The bytes are written to a DataWriter and detached as a buffer.
    /// </summary>
    private BluetoothLEManufacturerData GetManufacturerData(string systemUuid, DateTime beaconSendDateTime)
    {
        var manufacturerData = new BluetoothLEManufacturerData
        {
            CompanyId = AxisManufacturerId // should be 3419, 0xD5B
        };

        var data = new DataWriter();
        var beaconBytes = BluetoothHelper.GetBeaconPayloadWithoutHeader(systemUuid, beaconSendDateTime);
        data.WriteBytes(beaconBytes);

        manufacturerData.Data = data.DetachBuffer();

        return manufacturerData;
    }
}
