/*
 * Disposable beacon, started with a system UUID and send time.
 */
namespace BWC.In.Car.Bluetooth
{
    public interface IBeacon : IDisposable
    {
        Task StartAsync(string systemUuid, DateTime beaconSendDateTime, CancellationToken ct);
    }
}
